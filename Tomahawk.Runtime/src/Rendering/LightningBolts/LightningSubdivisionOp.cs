/*
 * Subdivision steps for lightning bolts: jitter alone, or jitter and fork.
 */
namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    public enum LightningSubdivisionOp
    {
        Jitter,
        JitterAndFork,
    }
}
