using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Attributes;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Storage;

namespace Tomahawk.Runtime.Console
{
    /// <summary>
    /// The in-game console. The tilde key opens and closes it; while open it shows the last lines
    /// of its log and the prompt with the text typed so far, read from the engine's input manager
    /// through the keyboard bindings. Enter hands the typed line to the handler of the last Prompt
    /// call, once. The log is what is saved when the engine ends.
    /// </summary>
    public class ConsoleComponent : DrawableGameComponent, ISerializable
    {
        #region Fields

        private const int VisibleLines = 20;
        private const Keys ToggleKey = Keys.OemTilde;

        private static ConsoleComponent instance;

        private List<string> lines = new List<string>();
        private List<Color> colors = new List<Color>();
        private string prompt = "";
        private InputHandler inputHandler;
        private string typedText = "";
        private bool open = false;

        private SpriteBatch spriteBatch;
        private SpriteFont font;

        #endregion

        #region Static members

        /// <summary>
        /// The registered console, or null when the console is disabled.
        /// </summary>
        public static ConsoleComponent Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds the console to the game when the configuration enables it.
        /// </summary>
        public static void Register(Game game, ref XEngineConfiguration.ConsoleParameters parameters)
        {
            if (parameters.enabled)
            {
                instance = new ConsoleComponent(game);
                game.Components.Add(instance);
            }
        }

        public static void WriteLine(string text, Color color)
        {
            if (instance != null)
            {
                instance.lines.Add(text);
                instance.colors.Add(color);
            }
        }

        /// <summary>
        /// Shows the prompt text and sends the next line typed to the handler.
        /// </summary>
        public static void Prompt(string prompt, InputHandler handler)
        {
            if (instance != null)
            {
                instance.prompt = prompt;
                instance.inputHandler = handler;
            }
        }

        #endregion

        #region Constructors

        protected ConsoleComponent(Game game)
            : base(game)
        {
        }

        #endregion

        #region Game component

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.font = this.Game.Content.Load<SpriteFont>("Tomahawk.Content\\Debug\\DebugWriter");
        }

        public override void Update(GameTime gameTime)
        {
            InputManager input = Engine.Instance.InputManager;

            if (input.TestKeyboardPressed(ToggleKey))
            {
                this.open = !this.open;
            }
            else if (this.open)
            {
                this.readKeys(input);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.open)
            {
                Vector2 position = Vector2.Zero;

                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                for (int i = System.Math.Max(0, this.lines.Count - VisibleLines); i < this.lines.Count; i++)
                {
                    this.spriteBatch.DrawString(this.font, this.lines[i], position, this.colors[i]);
                    position.Y += this.font.LineSpacing;
                }
                this.spriteBatch.DrawString(this.font, this.prompt + this.typedText + "_", position, Color.White);
                this.spriteBatch.End();
            }

            base.Draw(gameTime);
        }

        #endregion

        #region Input

        private void readKeys(InputManager input)
        {
            bool shift = input.GetKeyboardIsDown(Keys.LeftShift) || input.GetKeyboardIsDown(Keys.RightShift);
            bool alt = input.GetKeyboardIsDown(Keys.LeftAlt) || input.GetKeyboardIsDown(Keys.RightAlt);

            foreach (KeyBinding binding in KeyboardHelper.AmericanBindings)
            {
                if (input.TestKeyboardPressed(binding.Key))
                {
                    string text = shift ? (alt ? binding.ShiftAltString : binding.ShiftString) : (alt ? binding.AltString : binding.UnmodifiedString);
                    // A binding without a string for the modifiers types its plain string.
                    this.typedText += (text == "") ? binding.UnmodifiedString : text;
                }
            }

            if (input.TestKeyboardPressed(Keys.Back) && this.typedText.Length > 0)
            {
                this.typedText = this.typedText.Substring(0, this.typedText.Length - 1);
            }

            if (input.TestKeyboardPressed(Keys.Enter))
            {
                string line = this.typedText;
                InputHandler handler = this.inputHandler;

                this.typedText = "";
                this.inputHandler = null;
                WriteLine(this.prompt + line, Color.White);

                if (handler != null)
                {
                    handler(line);
                }
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Writes the log, one line of text per line.
        /// </summary>
        public void WriteToFile(FileStream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            foreach (string line in this.lines)
            {
                writer.WriteLine(line);
            }
            writer.Flush();
        }

        public void ReadFromFile(FileStream stream)
        {
            StreamReader reader = new StreamReader(stream);
            this.lines.Clear();
            this.colors.Clear();
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                this.lines.Add(line);
                this.colors.Add(Color.White);
            }
        }

        #endregion
    }
}
