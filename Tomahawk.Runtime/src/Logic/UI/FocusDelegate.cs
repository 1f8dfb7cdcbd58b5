namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// Function delegate that gets called when a control is selected
    /// </summary>
    /// <param name="control">The control being focused/unfocused</param>
    public delegate void FocusDelegate(XUIPlaceableControl control);
}
