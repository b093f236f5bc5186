/*
 * Tester models numbered 1 to 6, each carrying a Description key; StaticHelper compares these
 * values by equality to decide which columns and features a model has.
 */
using System;

namespace AlcoholTestUploader.Core.Models
{
    [Flags]
    public enum ProtocolType
    {
        [System.ComponentModel.Description("Model1Description")]
        Model1 = 1,
        [System.ComponentModel.Description("Model2Description")]
        Model2 = 2,
        [System.ComponentModel.Description("Model3Description")]
        Model3 = 3,
        [System.ComponentModel.Description("Model4Description")]
        Model4 = 4,
        [System.ComponentModel.Description("Model5Description")]
        Model5 = 5,
        [System.ComponentModel.Description("Model6Description")]
        Model6 = 6,
    }
   
}
