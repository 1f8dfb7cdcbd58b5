#region Using directives
using System.Collections.Generic;
using System.Xml.Serialization;

using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization.SerialBoost;
#endregion

namespace Tomahawk.Runtime.Logic.UI
{
	/// <summary>
	/// Holds the text styles from the config file, indexed by name for lookup by widgets.
	/// </summary>
	public class XStyleManager : XObject
	{

		#region Type definitions
		/// <summary>
		/// Class used to share common text styles between different Widgets
		/// </summary>
		public class TextStyle
		{
			[XmlAttribute("name")]
			public string Name;

			/// <summary>
			/// Path to the SpriteFont asset (relative path)
			/// </summary>
			[XmlElement("Font")]
			public string FontAsset;
			
			/// <summary>
			/// Text alignement, both vertical and horizontal
			/// </summary>
			[XmlElement("Align")]
			public TextAlign Alignment;
			
			/// <summary>
			/// Text margin, both vertical and horizontal
			/// </summary>
			[XmlElement("Margin")]
			public TextMargin Margin;
			
			/// <summary>
			/// Font color
			/// </summary>
			[XmlElement("DefaultColor")]
			public FontColor DefaultColor;
			
			/// <summary>
			/// Selected font color
			/// </summary>
			[XmlElement("SelectedColor")]
			public FontColor SelectedColor;
			
			/// <summary>
			/// Alternate selected font color
			/// </summary>
			[XmlElement("SelectedAltColor")]
			public FontColor SelectedAltColor;
			
			/// <summary>
			/// Color while button is pressed
			/// </summary>
			[XmlElement("PressedColor")]
			public FontColor PressedColor;
			
			/// <summary>
			/// Color set for the font shadow
			/// </summary>
			[XmlElement("ShadowColor")]
			public FontColor ShadowColor;
			
			/// <summary>
			/// Shadow properties such as enabled flag, vertical displacement and horizontal displacement
			/// </summary>
			[XmlElement("Shadow")]
			public ShadowProperties Shadow;
		}

		/// <summary>
		/// Each channel is a byte, so values run from 0 to 255.
		/// </summary>
		public struct FontColor
		{
			[XmlAttribute("r")]
			public byte R;

			[XmlAttribute("g")]
			public byte G;

			[XmlAttribute("b")]
			public byte B;

			[XmlAttribute("a")]
			public byte A;
		}
		
		public struct TextAlign
		{
			[XmlAttribute("vertical")]
			public TextVAlign VerticalAlign;

			[XmlAttribute("horizontal")]
			public TextHAlign HorizontalAlign;
		}

		public enum TextVAlign
		{
			Top,
			Centered,
			Bottom
		}
		
		public enum TextHAlign
		{
			Left,
			Centered,
			Right,
		}
		
		public struct TextMargin
		{
			[XmlAttribute("vertical")]
			public int Vertical;

			[XmlAttribute("horizontal")]
			public int Horizontal;
		}
		
		public struct ShadowProperties
		{
			[XmlAttribute("enabled")]
			public bool Enabled;
			
			[XmlAttribute("verticalPos")]
			public int VerticalDisplacement;
			
			[XmlAttribute("horizontalPos")]
			public int HorizontalDisplacement;
		}
		#endregion
		
		#region Getters/Setters
		[XmlElement("TextStyles")]
		public SerializableList< TextStyle > TextStyleList;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public XStyleManager()
		{
			textStyles = new Dictionary<string, TextStyle>();
		}
		#endregion
		
		#region Private members
		private Dictionary<string, TextStyle> textStyles;

		/// <summary>
		/// Runs from OnInitialize, so TextStyleList must be filled by then. For duplicate names the
		/// first style is kept and later ones only produce a warning. Null or empty names are
		/// skipped with a warning.
		/// </summary>
		private void indexTextStyles()
		{
			foreach (TextStyle textStyle in TextStyleList)
			{
				if (textStyle.Name != null && !textStyle.Name.Equals(""))
				{
					try
					{
						textStyles.Add(textStyle.Name, textStyle);
					}
					catch (System.Exception exc)
					{
						Engine.Instance.DebugConsole.Warn(string.Format("Duplicated name style '{0}' found on config file.", textStyle.Name));
					}
				}
				else
				{
					Engine.Instance.DebugConsole.Warn("WARNING: Unnamed style found on config file!");
				}
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Retreives a TextStyle object with the given textStyleName (Case sensitive)
		/// </summary>
		/// 
		/// <param name="textStyleName">A string representing the name of the style to retrieve</param>
		/// <returns>The found style, otherwise null</returns>
		public TextStyle GetTextStyle(string textStyleName)
		{
			TextStyle textStyle = null;

			try
			{
				// The lookup is case sensitive. A missing name logs a warning and returns null.
				textStyle = textStyles[textStyleName];
			}
			catch (System.Exception exc)
			{
				Engine.Instance.DebugConsole.Warn("TextStyle not defined: " + textStyleName);
			}
			
			return textStyle;
		}
		#endregion
		#region Engine methods
		/// <summary>
		/// Starts the loading process
		/// </summary>
		protected override void OnInitialize()
		{
			// The base class initializes first, then the styles are indexed.
			base.OnInitialize();
			this.indexTextStyles();
		}
		#endregion
		
	}
}
