namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// Function delegate that gets called when a value control is modified
    /// </summary>
    /// <param name="control">The control being modified</param>
    /// <param name="Previousvalue">The value before the change</param>
    /// <param name="NewValue">The value after the change</param>
    public delegate void ValueDelegate(XUIPlaceableControl control, float PreviousValue, float NewValue);
}
