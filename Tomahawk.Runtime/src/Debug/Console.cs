/*
 * Keeps the last five log lines with their colours, echoes each one to the standard console, and
 * draws them in the bottom-left corner of the window. Writing a line shows the panel for 10
 * seconds, holding Tab keeps it visible, and during the last second of display the alpha fades
 * from 1 to 0. LoadGraphicsContent must run before Render or Write, because both need the sprite
 * batch and the font, and Update must run every frame to count the display time down.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Tomahawk.Runtime.Debug
{
    public class Console
    {
        const int NUM_LINES= 5;
        SpriteBatch spriteBatch;
        GraphicsDevice graphicsDevice;
        ContentManager contentManager;

        /// <summary>
        /// Index 0 holds the oldest line and NUM_LINES - 1 the newest.
        /// </summary>
        string[] textLines;
        Color[] colorLines;
        SpriteFont font;

        /// <summary>
        /// Seconds the panel stays on screen; Render draws only while this is positive.
        /// </summary>
        float timeLeft = 0;
        float alpha = 0;

        public Console()
        {
            textLines = new string[NUM_LINES];
            colorLines = new Color[NUM_LINES];
            for (int i = 0; i < NUM_LINES; i++)
            {
                textLines[i] = "";
                colorLines[i] = Color.White;
            }
        }

        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice , ContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;

            spriteBatch = new SpriteBatch (graphicsDevice);
            font = this.contentManager.Load<SpriteFont> ("Tomahawk.Content\\Debug\\DebugWriter");
        }

        internal void Render (GraphicsDevice device)
        {
            if (timeLeft > 0)
            {
                // Alpha is timeLeft capped at 1, so opacity drops only in the final second; for
                // example, 0.4 s left gives A = (byte)(0.4 * 255) = 102.
                alpha = (timeLeft < 1.0f ? timeLeft : 1.0f);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Measured once per frame from a fixed string; every line moves up by this height
                // plus 2 pixels, whatever its own text is.
                Vector2 lineSize = font.MeasureString("TEST");
                Vector2 linePosition = Vector2.Zero;

                linePosition.X = 0;
                linePosition.Y = Engine.Instance.Window.ClientBounds.Height - lineSize.Y;

                // Starts with the newest line at the bottom and works upward, so the oldest line
                // ends up at the top.
                for (int i = NUM_LINES - 1; i >= 0; i--)
                {
                    Color color = Color.White;
                    color.R = (colorLines[i].R);
                    color.G = ( colorLines[i].G);
                    color.B = ( colorLines[i].B);
                    color.A = (byte)(alpha * 255);
                    spriteBatch.DrawString(font, textLines[i], linePosition, color);
                    linePosition.Y -= (lineSize.Y + 2);
                }

                spriteBatch.End();
            }
        }

        internal void Update(float elapsedTime)
        {
            // Tab raises the timer to 1 only when it is below 1, so it never cuts short a longer
            // display; while Tab is held the timer is set back to 1 every frame, and after release
            // the panel fades over one second.
            if ( Keyboard.GetState().IsKeyDown(Keys.Tab) && timeLeft < 1.0f)
            {
                timeLeft = 1f;
            }

            if (timeLeft > 0)
            {
                timeLeft -= elapsedTime;
                if (timeLeft < 0)
                    timeLeft = 0;
            }
        }

        public void Warn (string waningMsg)
        {
            this.WriteLine(waningMsg, Color.Yellow);
        }

        public void WriteLine(string text)
        {
            this.WriteLine(text, Color.White);
        }

        public void WriteLine(string text, Color color)
        {
            // show in C# Console
            System.Console.WriteLine(text);

            // move everything up a line
            for (int i = 1; i < NUM_LINES; i++)
            {
                // Shifting toward index 0 drops the oldest line.
                textLines[i - 1] = textLines[i];
                colorLines[i - 1] = colorLines[i];
            }

            // make room for this line
            textLines[NUM_LINES - 1] = text;
            colorLines[NUM_LINES - 1] = color;

            //display debug console for 10 seconds
            timeLeft = 10f;
        }

        /// <summary>
        /// Splits text into pieces that fit the window width by trimming one character at a time. A
        /// single character wider than the window is written on a line of its own.
        /// </summary>
        public void Write(string text, Color color)
        {
            // Example: if ten characters fit the window width, a 25-character string is written as
            // lines of 10, 10 and 5 characters; an empty string writes nothing. Each WriteLine
            // call restarts the 10-second display.
            string remainder = text;
            string next = remainder;

            // write the text line by line
            while (next.Length > 0)
            {

                // The whole candidate is measured on every step, so the work grows with both the
                // text length and the number of characters trimmed.
                while (next.Length > 1 && font.MeasureString(next).X > Engine.Instance.Window.ClientBounds.Width)
                {
                    next = next.Substring(0, next.Length - 1); ;
                }
                this.WriteLine(next, color);
                // Drops the prefix just written; the unwritten tail becomes the next candidate and
                // is trimmed on the next pass.
                next = remainder.Substring(next.Length, remainder.Length - next.Length);
                remainder = next;
            }
        }

        public void Write(string text)
        {
            this.Write(text, Color.White);
        }

		
    }
}
