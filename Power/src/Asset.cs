using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Power
{
	/// <summary>
	/// Keeps named sprite sheets and a depth-ordered list of drawable objects, each with its own
	/// sheet, blend mode, camera mode and optional draw predicate, plus a fixed-size buffer of
	/// sprites for sorted drawing.
	/// </summary>
	public class GraphicsDepthManager
	{
		public SamplerState DefaultSamplerState;
		private List<SpriteSheetRuntime.SpriteSheet> SpriteSheets;
		private Dictionary<string,int> indexOnName;
		
		private List<IDrawableObject> depthObjects;
		private struct DepthContainerVariables
		{
			public int sheetIndex;
			public int depth;
			public  DrawMethod drawMethod;
			public CameraMethod cameraMethod;
			public ShouldDraw shouldDraw;
		}

		/// <summary>
		/// Every object in depthObjects has exactly one entry here, keyed by the object itself;
		/// adding the same object twice throws from Dictionary.Add.
		/// </summary>
		private Dictionary<IDrawableObject,DepthContainerVariables> depthVariables;
		private List<TempBatchObject> tempBatchList;
		private int activeObjects;

		public GraphicsDepthManager ()
		{
			// The temp buffer never grows, so at most ten sprites can be queued between calls to
			// SortAndDrawTemp.
			int tempBatchCapacity = 10;
			tempBatchList = new List<TempBatchObject>(tempBatchCapacity);
			for(int i=0; i < tempBatchCapacity; i++)
			{
				tempBatchList.Add(new TempBatchObject());
			}
			depthObjects = new List<IDrawableObject>(100);
			depthVariables = new Dictionary<IDrawableObject,DepthContainerVariables>(100);

			DefaultSamplerState = new SamplerState();
			DefaultSamplerState.AddressU = TextureAddressMode.Wrap;
			DefaultSamplerState.AddressV = TextureAddressMode.Wrap;
			DefaultSamplerState.AddressW = TextureAddressMode.Wrap;
			// Point filtering with wrap addressing on all axes is used for every Begin in Draw.
			DefaultSamplerState.Filter = TextureFilter.Point;

			SpriteSheets = new List<SpriteSheetRuntime.SpriteSheet>(10);
			indexOnName = new Dictionary<string, int>(10);
		}

		public void AddSheets(SpriteSheetRuntime.SpriteSheet[] spriteSheets)
		{
			for(int i=0; i < spriteSheets.Length; i++)
			{
				if(!SpriteSheets.Contains(spriteSheets[i]))
					SpriteSheets.Add(spriteSheets[i]);
			}
			BuildListDictionary();
		}

		public void AddSheet(SpriteSheetRuntime.SpriteSheet spriteSheet)
		{
			if(!SpriteSheets.Contains(spriteSheet))
				SpriteSheets.Add(spriteSheet);
			BuildListDictionary();
		}

		public void ClearSheets()
		{
			SpriteSheets.Clear();
			BuildListDictionary();
		}

		/// <summary>
		/// Indices are rebuilt from scratch because Clear and Add shift list positions. Two sheets
		/// sharing a Name make Add throw here.
		/// </summary>
		private void BuildListDictionary()
		{
			indexOnName.Clear();
			for(int i=0; i < SpriteSheets.Count; i++)
			{
				indexOnName.Add(SpriteSheets[i].Name, i);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name rather than returning null.
		/// </summary>
		public SpriteSheetRuntime.SpriteSheet GetSheetOnName(string name)
		{
			return SpriteSheets[indexOnName[name]];
		}

		public int GetIndexOnName(string name)
		{
			return indexOnName[name];
		}

		public SpriteSheetRuntime.Anim GetAnim(string sheetName, int animIndex)
		{
			return SpriteSheets[indexOnName[sheetName]].GetAnim(animIndex);
		}

		public SpriteSheetRuntime.Anim GetAnim(string sheetName, string animName)
		{
			return SpriteSheets[indexOnName[sheetName]].GetAnim(animName);
		}

		/// <summary>
		/// Sorts ascending by depth then reverses, so the highest depth is drawn first. List.Sort
		/// is not stable, so equal depths have no guaranteed order.
		/// </summary>
		public void SortDepths()
		{
			depthObjects.Sort(DepthSortFunction);
			depthObjects.Reverse();
		}

		int DepthSortFunction(IDrawableObject obj1, IDrawableObject obj2)
		{
			DepthContainerVariables vars1 = depthVariables[obj1];
			return vars1.depth.CompareTo(depthVariables[obj2].depth);
		}

		private Effect effect;
		public void SetEffect (Effect effect)
		{
			this.effect = effect;
		}

		/// <summary>
		/// The overloads without an explicit depth take the next value of a running counter, so
		/// later additions get higher depths and, after SortDepths, are drawn earlier. The one
		/// taking only the object is for objects that begin their own batch (GPU particles, the
		/// nebula, cutscenes): no sheet, and the batch is left ended while they draw.
		/// </summary>
		public void AddDepth(IDrawableObject depthObject)
		{
			AddDepth(depthObject, null, DrawMethod.NoSpriteBatch, CameraMethod.Camera, null);
		}

		public void AddDepth(IDrawableObject depthObject, string sheetName)
		{
			AddDepth(depthObject, sheetName, DrawMethod.AlphaBlend, CameraMethod.Camera, null);
		}

		public void AddDepth(IDrawableObject depthObject, string sheetName, DrawMethod drawMethod)
		{
			AddDepth(depthObject, sheetName, drawMethod, CameraMethod.Camera, null);
		}

		public void AddDepth(IDrawableObject depthObject, string sheetName, DrawMethod drawMethod, CameraMethod cameraMethod)
		{
			AddDepth(depthObject, sheetName, drawMethod, cameraMethod, null);
		}

		int culmativeDepth;
		public void AddDepth(IDrawableObject depthObject, string sheetName, DrawMethod drawMethod, CameraMethod cameraMethod, ShouldDraw shouldDraw)
		{
			AddDepth(depthObject, culmativeDepth, sheetName, drawMethod, cameraMethod, shouldDraw);
			culmativeDepth++;
		}

		/// <summary>
		/// A null or empty sheet name stores -1, which makes Draw pass a null sheet. The sheet
		/// index is resolved now, so a later ClearSheets or reorder leaves it pointing at the old
		/// position.
		/// </summary>
		public void AddDepth(IDrawableObject depthObject, int depth, string sheetName, DrawMethod drawMethod, CameraMethod cameraMethod, ShouldDraw shouldDraw)
		{
			DepthContainerVariables vars = new DepthContainerVariables();
			vars.depth = depth;
			vars.drawMethod = drawMethod;
			vars.cameraMethod = cameraMethod;
			vars.shouldDraw = shouldDraw;
			if(string.IsNullOrEmpty(sheetName))
				vars.sheetIndex = -1;
			else
				vars.sheetIndex = GetIndexOnName(sheetName);
			
			
			depthObjects.Add(depthObject);
			depthVariables.Add(depthObject, vars);
		}
		
		public void RemoveDepth(IDrawableObject  depthObject)
		{
			if(depthObjects.Contains(depthObject))
			{
				depthObjects.Remove(depthObject);
				depthVariables.Remove(depthObject);
			}
		}

		/// <summary>
		/// Swaps the object while keeping its depth, modes and slot in the list. Adding the new key
		/// before removing the old one throws if both are the same object.
		/// </summary>
		public void ReplaceDepth(IDrawableObject old, IDrawableObject updated)
		{
			if(depthObjects.Contains(old))
			{
				depthObjects[depthObjects.IndexOf(old)] = updated;
				depthVariables.Add(updated, depthVariables[old]);
				depthVariables.Remove(old);
			}
		}

		/// <summary>
		/// Objects are drawn in list order, so SortDepths must run first for depth ordering to
		/// apply. The batch is restarted only when blend or camera mode differs from the previous
		/// drawn object, so grouping equal modes together saves Begin/End pairs.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, Matrix cameraMatrix, Matrix halfCameraMatrix)
		{
			spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, DefaultSamplerState, null, null, effect, cameraMatrix);

			DrawMethod currMethod = DrawMethod.AlphaBlend;
			CameraMethod currCamera = CameraMethod.Camera;
			bool hasBegan = true;
			for(int i=0; i < depthObjects.Count; i++)
			{
				IDrawableObject obj = depthObjects[i];

				DepthContainerVariables vars = depthVariables[obj];

				// Skipped objects do not change the current modes, so the next drawn object is
				// compared with the last one actually drawn.
				if(vars.shouldDraw != null && !vars.shouldDraw())
					continue;

				SpriteSheetRuntime.SpriteSheet drawSheet; 
				if(vars.sheetIndex == -1)
					drawSheet = null;
				else
					drawSheet = SpriteSheets[vars.sheetIndex];


				if( currMethod != vars.drawMethod || currCamera != vars.cameraMethod) //Anything different!
				{
					if(hasBegan)
					{
						spriteBatch.End();
						hasBegan = false;
					}
					// With NoSpriteBatch the batch stays ended and the object receives a
					// SpriteBatch outside Begin/End, so it has to begin its own batch or draw
					// directly.
					if(vars.drawMethod != DrawMethod.NoSpriteBatch)
					{
						BlendState blend = BlendState.Opaque;
						switch (vars.drawMethod) {
							case DrawMethod.NoBlend: blend = BlendState.Opaque; break;
							case DrawMethod.AlphaBlend: blend = BlendState.AlphaBlend; break;
							case DrawMethod.AdditiveBlend: blend = BlendState.Additive; break;
						}

						Matrix camera = Matrix.Identity;
						switch (vars.cameraMethod) {
							case CameraMethod.NoCamera: camera = Matrix.Identity; break;
							case CameraMethod.HalfCamera: camera = halfCameraMatrix; break;
							case CameraMethod.Camera: camera = cameraMatrix; break;
						}

						spriteBatch.Begin (SpriteSortMode.Deferred, blend, DefaultSamplerState, null, null, effect, camera);
						hasBegan = true;
					}
					currMethod = vars.drawMethod;
					currCamera = vars.cameraMethod;
				}
				obj.Draw(spriteBatch, drawSheet);

			}
			// End runs only if a batch is open; the last object may have been NoSpriteBatch.
			if(hasBegan)
			{
				spriteBatch.End();
				hasBegan = false;
			}
		}

		//Temp Buffer
		public void DrawIntoTempBuffer(Texture2D texture, Vector2 position, Rectangle sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
		{
			// Sprites beyond the buffer capacity are dropped silently.
			if(activeObjects >= tempBatchList.Count)
				return;
			TempBatchObject spot = tempBatchList[activeObjects];

			spot.texture = texture;
			spot.position = position;
			spot.sourceRectangle = sourceRectangle;
			spot.color = color;
			spot.rotation= rotation;
			spot.origin = origin;
			spot.scale = scale;
			spot.effects = effects;
			spot.layerDepth = layerDepth;
			spot.active = true;

			activeObjects++;
		}

		/// <summary>
		/// The sort puts active entries first, by descending layerDepth, so the first activeObjects
		/// entries are exactly the queued sprites; each is cleared after drawing so the next frame
		/// starts empty.
		/// </summary>
		public void SortAndDrawTemp(SpriteBatch spriteBatch)
		{
			tempBatchList.Sort();
			for(int i=0; i < activeObjects; i++)
			{
				TempBatchObject obj = tempBatchList[i];
				spriteBatch.Draw(obj.texture, obj.position, obj.sourceRectangle, obj.color, obj.rotation, obj.origin, obj.scale, obj.effects, obj.layerDepth);
				obj.Clear();
			}
			activeObjects = 0;
		}

	}

	public class TempBatchObject : IComparable<TempBatchObject>
	{
		public Texture2D texture;
		public Vector2 position;
		public Rectangle sourceRectangle;
		public Color color;
		public float rotation;
		public Vector2 origin;
		public Vector2 scale;
		public SpriteEffects effects;
		public float layerDepth;

		public bool active;

		public TempBatchObject ()
		{

		}

		public void Clear()
		{
			texture = null;
			active = false;
		}

		/// <summary>
		/// Inactive entries sort after active ones; among active entries a higher layerDepth comes
		/// first, e.g. 0.9 before 0.2.
		/// </summary>
		public int CompareTo (TempBatchObject other)
		{
			if(!other.active && !active)
				return 0;
			if(!other.active && active)
				return -1;
			if(!active && other.active)
				return 1;
			return other.layerDepth.CompareTo(layerDepth);
		}
	}

	public class PooledDepthContainer<T> : IDrawableObject where T : IDrawableObject
	{
		public GenericPool<T> objects = new GenericPool<T>();
		
		public PooledDepthContainer (T[] objectArray) 
		{
			FillPool(objectArray);
		}
		public PooledDepthContainer ()
		{

		}

		public void FillPool(T[] objectArray)
		{
			objects.FillPool(objectArray);
 		}

		public T GetNewObject()
		{
			return objects.GetNextItem();
		}

		public void ReturnObject(T obj)
		{
			objects.ReturnItem(obj);
		}

		public bool IsPoolEmpty()
		{
			return objects.IsPoolEmpty();
		}

		public void AddToPool(T obj)
		{
			objects.AddToPool(obj);
		}

		
		
		#region IDrawableObject Members
		
		/// <summary>
		/// Draws every item held by the pool with the sheet this container was registered with.
		/// </summary>
		public virtual void Draw (SpriteBatch spriteBatch, global::SpriteSheetRuntime.SpriteSheet spriteSheet)
		{
			for(int i =0; i < objects.Count; i++)
				objects[i].Draw(spriteBatch, spriteSheet);
		}
		
		#endregion
	}
	
	
	/// <summary>
	/// Text drawn inside a box: the box is the Container's Position, Width and Height, and
	/// TextAlign places the text in it. A zero Width or Height makes that side align on the
	/// Position itself, e.g. Right with Width 0 ends the text at Position.X.
	/// </summary>
	public class TextBox : Container, IDrawableObject
	{
		/// <summary>
		/// A global switch that overrides UseOutline on every TextBox.
		/// </summary>
		public static bool DisableOutlining = false;
		public SpriteFont Font;

		public StringBuilder TextBuilder = new StringBuilder(40);
		public string Text;
		public Align TextAlign;

		public Color TextColor = Color.White;
		public float Rotation;
		public Vector2 Origin = Vector2.Zero;
		public Vector2 ScaleVector = Vector2.One;
		/// <summary>
		/// The same scale on both axes; reads the X scale.
		/// </summary>
		public float Scale { get { return ScaleVector.X; } set { ScaleVector = new Vector2(value); } }
		/// <summary>
		/// Offset added to the position by the Draw forms that take a sprite sheet.
		/// </summary>
		public Vector2 Adjust = Vector2.Zero;
		
		public SpriteEffects Flip;


		public bool UseOutline;
		public float OutlineDisplacement;
		public Color OutlineColor = Color.White;


		/// <summary>
		/// Used to draw text set later through Text, SetText or TextBuilder.
		/// </summary>
		public TextBox(SpriteFont font)
		{
			Font = font;
		}

		/// <summary>
		/// Used to draw text.
		/// </summary>
		public TextBox(SpriteFont font, string text)
		{
			Font = font;
			Text = text;
		}

		/// <summary>
		/// Used to draw text.
		/// </summary>
		public TextBox(SpriteFont font, string text, Vector2 scale)
		{
			Font = font;
			Text = text;
			ScaleVector = scale;
		}

		/// <summary>
		/// Used to draw a box of text. TextAlign decides the text allignment inside of the box.
		/// </summary>
		public TextBox(SpriteFont font, string text, Vector2 scale, float textBoxWidth)
		{
			Font = font;
			Text = text;
			ScaleVector = scale;
			Width = (int)textBoxWidth;
		}

		/// <summary>
		/// Used to draw a box of text. TextAlign decides the text allignment inside of the box.
		/// </summary>
		public TextBox(SpriteFont font, string text, Vector2 scale, float textBoxWidth, TextBoxAlign boxAlign)
		{
			Font = font;
			Text = text;
			ScaleVector = scale;
			Width = (int)textBoxWidth;
			SetAlign((Align)boxAlign);
		}

		/// <summary>
		/// Recomputes Origin for the current TextAlign. Draw reruns it, so Origin follows changes
		/// to Text, ScaleVector, Width and Height.
		/// </summary>
		public void SetAlign()
		{
			SetAlign(TextAlign);
		}

		/// <summary>
		/// The box size is divided by the scale because Origin is in unscaled text space; e.g. text
		/// 100 wide, box 300, scale 2 and a centred align give origin 50 - 75 = -25, shifting the
		/// text right by 50 pixels to centre it.
		/// </summary>
		public void SetAlign(Align boxAlign)
		{
			TextAlign = boxAlign;
			Vector2 size = MeasureText();
			Origin = new Vector2((size.X - Width / ScaleVector.X) * OnAlignRelativeX(boxAlign), (size.Y - Height / ScaleVector.Y) * OnAlignRelativeY(boxAlign));
		}

		/// <summary>
		/// Unscaled size of the string Draw renders: TextBuilder is measured only when Text is null
		/// or empty.
		/// </summary>
		private Vector2 MeasureText()
		{
			if(string.IsNullOrEmpty(Text))
				return Font.MeasureString(TextBuilder);
			return Font.MeasureString(Text);
		}

		/// <summary>
		/// Size of the text as drawn, with ScaleVector applied.
		/// </summary>
		public Vector2 TextSize()
		{
			return MeasureText() * ScaleVector;
		}

		public float TextHeight()
		{
			return TextSize().Y;
		}

		/// <summary>
		/// Shows text instead of TextBuilder; null leaves both empty, for text built in TextBuilder
		/// afterwards.
		/// </summary>
		public void SetText(string text)
		{
			TextBuilder.Clear();
			Text = text;
		}

		/// <summary>
		/// Shows the formatted text through TextBuilder.
		/// </summary>
		public void SetTextFormat(string format, params object[] args)
		{
			ClearText();
			TextBuilder.AppendFormat(format, args);
		}

		public void ClearText()
		{
			Text = null;
			TextBuilder.Clear();
		}

		public void SetOutline(float outlineDisplacement, Color outlineColor)
		{
			OutlineDisplacement = outlineDisplacement;
			OutlineColor = outlineColor;
			UseOutline = true;
		}

		/// <summary>
		/// Returns the rectangle of the scaled text placed by TextAlign in the box at Position. It
		/// ignores Rotation.
		/// </summary>
		public Rectangle BoundingRectangle()
		{
			return TextRectangle(Position);
		}

		/// <summary>
		/// The rectangle of the scaled text in root space, from DerivedPosition; menu items add
		/// their own offset to it for mouse hit-testing.
		/// </summary>
		public Rectangle DerivedTextRectangle()
		{
			return TextRectangle(DerivedPosition());
		}

		private Rectangle TextRectangle(Vector2 boxPosition)
		{
			Vector2 size = TextSize();
			Vector2 pos = boxPosition + new Vector2((Width - size.X) * OnAlignRelativeX(TextAlign), (Height - size.Y) * OnAlignRelativeY(TextAlign));
			return new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y);
		}

		/// <summary>
		/// The box area grown by HitAreaBuffer.
		/// </summary>
		public Rectangle DerivedHitArea()
		{
			return DerivedHitArea(HitAreaBuffer);
		}

		public void WrapText()
		{
			Text = WrapText(Font, Text, Width, ScaleVector.X, false);
		}

		public void WrapText(bool clearNewLines)
		{
			Text = WrapText(Font, Text, Width, ScaleVector.X, clearNewLines);
		}

		public virtual void Draw (SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
		{
			Draw(spriteBatch, Adjust, 1);
		}

		public virtual void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet, float localAlpha)
		{
			Draw(spriteBatch, Adjust, localAlpha);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			Draw(spriteBatch,Vector2.Zero, 1);
		}

		public virtual void Draw(SpriteBatch spriteBatch, float localAlpha)
		{
			Draw(spriteBatch, Vector2.Zero, localAlpha);
		}

		public virtual void Draw(SpriteBatch spriteBatch, Vector2 localPosition)
		{
			Draw(spriteBatch, localPosition, 1);
		}

		public virtual void Draw(SpriteBatch spriteBatch, float localAlpha, Vector2 localPosition)
		{
			Draw(spriteBatch, localPosition, localAlpha);
		}
		
		/// <summary>
		/// A non-empty Text takes priority over TextBuilder. TextColor is scaled by both alphas, so
		/// a localAlpha of 0.5 on Alpha 0.8 gives 0.4 opacity.
		/// </summary>
		public virtual void Draw(SpriteBatch spriteBatch, Vector2 localPosition, float localAlpha)
		{
			SetAlign();
			if(UseOutline && !DisableOutlining)
				DrawWithOutline(spriteBatch, localPosition, localAlpha, OutlineDisplacement, OutlineColor);
			else if(string.IsNullOrEmpty(Text))
				spriteBatch.DrawString(Font, TextBuilder, Position + localPosition, TextColor * (Alpha * localAlpha), Rotation, Origin, ScaleVector, Flip, 1f);
			else
				spriteBatch.DrawString(Font, Text, Position + localPosition, TextColor * (Alpha * localAlpha), Rotation, Origin, ScaleVector, Flip, 1f);
		}

		/// <summary>
		/// Draws four diagonal copies in the outline colour before the main text so the main text
		/// ends up on top.
		/// </summary>
		public void DrawWithOutline(SpriteBatch spriteBatch, Vector2 localPosition, float localAlpha, float displacement, Color outlineColor)
		{
			Vector2 pos = Position + localPosition;
			Color c = outlineColor * (Alpha * localAlpha);
			if(string.IsNullOrEmpty(Text))
			{
				spriteBatch.DrawString(Font, TextBuilder, pos + new Vector2(-displacement, -displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, TextBuilder, pos + new Vector2(displacement, -displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, TextBuilder, pos + new Vector2(displacement, displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, TextBuilder, pos + new Vector2(-displacement, displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, TextBuilder, pos, TextColor * (Alpha * localAlpha), Rotation, Origin, ScaleVector, Flip, 1f);
			}
			else
			{
				spriteBatch.DrawString(Font, Text, pos + new Vector2(-displacement, -displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, Text, pos + new Vector2(displacement, -displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, Text, pos + new Vector2(displacement, displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, Text, pos + new Vector2(-displacement, displacement), c, Rotation, Origin, ScaleVector, Flip, 1f);
				spriteBatch.DrawString(Font, Text, pos, TextColor * (Alpha * localAlpha), Rotation, Origin, ScaleVector, Flip, 1f);
			}
		}

		/// <summary>
		/// Greedy wrap on spaces only. A single word wider than maxLineWidth still gets its own
		/// line and overflows. Every word, including the last, gets a trailing space. With
		/// clearNewLines false, a newline at the start or end of a word resets the running width.
		/// </summary>
		public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth, float textScaleX, bool clearNewLines)
		{
			string[] words;
			if(clearNewLines)
				words = text.Replace("\n",string.Empty) .Split(' ');
			else
				words = text.Split(' ');
			StringBuilder sb = new StringBuilder();
			
			float lineWidth = 0f;
			
			// Widths are multiplied by textScaleX so they can be compared with maxLineWidth in
			// screen units.
			float spaceWidth = spriteFont.MeasureString(" ").X * textScaleX;
			
			foreach (string word in words)
			{
				Vector2 size = spriteFont.MeasureString(word);
				size.X = size.X * textScaleX;

				if(word.StartsWith("\n"))
					lineWidth = 0;

				//If this line will fit it!
				if (lineWidth + size.X < maxLineWidth)
				{
					sb.Append(word + " ");
					lineWidth += size.X + spaceWidth;
					if(word.EndsWith("\n"))
						lineWidth = 0;
				}
				else
				{ 
					// When a word ending in a newline forces a break, its newline is removed so
					// the text does not get a blank line.
					if(word.EndsWith("\n"))
					{
						string newWord = word.Replace("\n",string.Empty);
						sb.Append("\n" + newWord + " ");
						lineWidth = size.X + spaceWidth;
					}
					else
					{
						sb.Append("\n" + word + " ");
						lineWidth = size.X + spaceWidth;
					}

				}
			}
			
			return sb.ToString();
		}
	}
}
