/*
 * Measurement unit codes 0 to 5 from column 3, each described by its printed symbol; UnitDisplay
 * looks up its text by member name.
 */
namespace AlcoholTestUploader.Core.Models
{
    public enum UnitType
    {
        [System.ComponentModel.Description("mg/L")]
        Mgl=0,

        [System.ComponentModel.Description("mg/100mL")]
        Mg100ml = 1,

        [System.ComponentModel.Description("g/L")]
        Gl=2,
        
        [System.ComponentModel.Description("BAC‰")]
        Bac1=3,
        
        [System.ComponentModel.Description("BAC%")]
        Bac2=4,
        
        [System.ComponentModel.Description("Mg%")]
        Mg100=5,
    }
}
