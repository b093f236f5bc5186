/*
 * Result codes as received in column 4. The two refusal members share one description but keep
 * distinct values 4 and 5, and the passive variants use 10 and 12.
 */
namespace AlcoholTestUploader.Core.Models
{
    public enum TestResultType
    {
        [System.ComponentModel.Description("正常")]
        正常=0,
        
        [System.ComponentModel.Description("饮酒")]
        饮酒=1,

        [System.ComponentModel.Description("醉酒")]
        醉酒=2,

        [System.ComponentModel.Description("被动测试")]
        被动测试=3,
                  
        [System.ComponentModel.Description("拒绝测试")]
        拒绝测试1=4,
        
        [System.ComponentModel.Description("拒绝测试")]
        拒绝测试2=5,

        [System.ComponentModel.Description("正常被动")]
        正常_被动=10,//0x0A
        
        [System.ComponentModel.Description("醉酒被动")]
        醉酒_被动=12,//0x0C
    }
}
