namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// Function delegate that gets called when a control gets activated
    /// </summary>
    /// <param name="sourceControl">The control that was activated</param>
    public delegate void ControlUserActivation(XUIControl sourceControl);
}
