using System;

namespace AlcoholTesterUploader.WPF.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named by its argument
    /// (a ReSharper code annotation; it has no effect at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
