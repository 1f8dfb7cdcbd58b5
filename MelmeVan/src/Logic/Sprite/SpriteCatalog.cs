/*
 * Sprite atlas loaded from XML: a texture, its pixel size, a list of cells and a list of sprite
 * definitions. OnInitialize indexes the sprites by ID, initializes each one with this catalog and
 * the texture size, then converts every cell's pixel rectangle into UV coordinates. GetCellCoords
 * and GetSprite return those precomputed results, so both are meant for use after initialization.
 */
using System;
using System.Collections.Generic;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;


namespace MelmeVan.Logic.Sprite
{
	public class SpriteCatalog : XObject
	{
		#region XMLData

		[XmlElement("ID")]
		public string ID;

		[XmlElement("Texture")]
		public string Texture;

		/// <summary>
		/// Both texture sizes default to 128 when the XML omits them.
		/// </summary>
		[XmlElement("TextureWidth")]
		public int TextureSizeX = 128;

		[XmlElement("TextureHeight")]
		public int TextureSizeY = 128;

		[XmlElement("CellList")]
		public SerializableList<TextureCell> CellList;

		[XmlElement("SpriteList")]
		public SerializableList<SpriteDefinition> SpriteList;


		/// <summary>
		/// Filled from SpriteList during OnInitialize; GetSprite finds nothing before that.
		/// </summary>
		Dictionary<string, SpriteDefinition> indexedSpriteList;

		public class TextureCell
		{
			[XmlAttribute("index")]
			public int Index;
			[XmlAttribute("left")]
			public int Left;
			[XmlAttribute("top")]
			public int Top;
			[XmlAttribute("right")]
			public int Right;
			[XmlAttribute("bottom")]
			public int Bottom;

			[XmlIgnore]
			public float XLeft;
			[XmlIgnore]
			public float XTop;
			[XmlIgnore]
			public float XRight;
			[XmlIgnore]
			public float XBottom;


			/// <summary>
			/// Divides pixel edges by the texture size; for example, Left 32 and Right 64 in a
			/// 128-wide texture give 0.25 and 0.5.
			/// </summary>
			public void PrecalUvSpaceCoords(int textureWidth, int textureHeight)
			{
				XLeft = (float)Left / textureWidth;
				XRight = (float)Right / textureWidth;
				XTop = (float)Top / textureHeight;
				XBottom = (float)Bottom / textureHeight;
			}
		}

		#endregion

		public SpriteCatalog()
		{
			indexedSpriteList = new Dictionary<string, SpriteDefinition>();
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			indexSpriteList();
			initializeSprites();

			initializeCells();
		}

		void indexSpriteList()
		{
			// A null or empty ID throws, and Dictionary.Add also throws on a duplicate ID.
			for (int i = 0; i < SpriteList.Count; i++)
			{
				SpriteDefinition sprite = SpriteList[i];
				if (sprite.ID != null && sprite.ID != "")
				{
					indexedSpriteList.Add(sprite.ID, sprite);
				}
				else
				{
					throw (new Exception("No ID specified for SpriteDefinition. Check XML"));
				}
			}
		}

		void initializeSprites()
		{
			for (int i = 0; i < SpriteList.Count; i++)
			{
				SpriteList[i].Initialize(this, TextureSizeX, TextureSizeY);
			}
		}

		void initializeCells()
		{
			for (int i = 0; i < CellList.Count; i++)
			{
				CellList[i].PrecalUvSpaceCoords(TextureSizeX, TextureSizeY);
			}
		}

		public void GetCellCoords(
			int currentCell,
			out float left,
			out float top,
			out float right,
			out float bottom)
		{
			// currentCell is a position in CellList, not the cell's Index attribute; the two agree
			// only when cells are listed in index order.
			TextureCell cell = CellList[currentCell];

			left = cell.XLeft;
			top = cell.XTop;
			right = cell.XRight;
			bottom = cell.XBottom;

		}

		public SpriteDefinition GetSprite(string id)
		{
			SpriteDefinition value = null;
			// An unknown ID leaves value null, so callers get null rather than an exception.
			indexedSpriteList.TryGetValue(id, out value);
			return value;
		}
	}
}
