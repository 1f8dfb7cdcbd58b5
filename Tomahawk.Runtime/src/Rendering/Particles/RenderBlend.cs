namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// How particles are combined with what is behind them.
    /// </summary>
    public enum RenderBlend
    {
        AlphaBlend,
    }
}
