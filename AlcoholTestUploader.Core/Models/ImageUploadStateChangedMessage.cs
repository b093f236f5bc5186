/*
 * Turns a block position into a truncated whole percentage and guards a zero total; for example,
 * current 3 with 29 remaining gives 300/32 = 9.
 */
namespace AlcoholTestUploader.Core.Models
{
    public class ImageUploadStateChangedMessage
    {
        public ImageUploadStateChangedMessage(int currentIndex, int remainCount)
        {
            var totalCount = currentIndex + remainCount;
            Procentage = totalCount == 0 ? 0 : currentIndex * 100 / totalCount;
        }
        public int Procentage { get; private set; }
    }
}
