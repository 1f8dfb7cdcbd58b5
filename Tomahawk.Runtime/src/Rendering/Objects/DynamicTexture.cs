using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Objects
{
    /// <summary>
    /// A texture the CPU writes into: Buffer holds 4 bytes (R, G, B, A) per pixel, row by row.
    /// After SetDirty the buffer is uploaded the next time DrawTexture is read.
    /// </summary>
    public class DynamicTexture
    {
        private byte[] buffer;
        private Texture2D drawTexture;
        private bool dirty;

        public DynamicTexture(int width, int height)
        {
            this.buffer = new byte[width * height * 4];
            this.drawTexture = new Texture2D(Engine.Instance.GraphicsDevice, width, height, false, SurfaceFormat.Color);
        }

        public byte[] Buffer
        {
            get { return this.buffer; }
        }

        public int Width
        {
            get { return this.drawTexture.Width; }
        }

        public int Height
        {
            get { return this.drawTexture.Height; }
        }

        public Texture2D DrawTexture
        {
            get
            {
                if (this.dirty)
                {
                    this.dirty = false;
                    this.drawTexture.SetData(this.buffer);
                }
                return this.drawTexture;
            }
        }

        public void SetDirty()
        {
            this.dirty = true;
        }
    }
}
