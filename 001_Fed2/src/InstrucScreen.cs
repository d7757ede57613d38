/*
 * Lays out and shows a linked set of help pages over a titled background. EnterScreen starts at
 * the first page of the shared help list, and FillOutPage turns each item's relative position
 * codes into screen coordinates. GetMouseArea finds the item under the mouse and passes its index
 * to HandleMouseClick in newX. HandleMouseClick then switches to the page the link names and lays
 * that page out again before Draw paints it.
 */
using System;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MidaRo.ScLib;
using MidaRo.BribeVan;

namespace Fed2
{
	public class InstrucScreen : BaseScreen
	{
		public static string CLASS_NAME = typeof(InstrucScreen).Name;
		public const string TITLE = "Federation 2 Instructions";

		private HelpPage mCurHelpPage = null;

		//-------------------------------------------------------------
		public InstrucScreen()
			: base()
		{
			SpriteFont titleFont = Utility.GetArialBoldFont(6);
			Title t = new Title(titleFont, ScreenDimensions.mClientWidth, 100, TITLE, Color.Red);
			this.LoadUnder(t, Utility.mTextureList.GetTexture2D("background"));
		}

		public override void EnterScreen()
		{
			string dbgstr = "(null)";
			if (Utility.mHelpList != null)
				dbgstr = "(" + Utility.mHelpList.GetCount() + ")";
			logger.Info(CLASS_NAME + ".EnterScreen:1: helplist cnt=" + dbgstr);

			// With no help pages the method returns here, so the menu commands are never switched
			// on and any earlier page stays current.
			if (Utility.mHelpList == null || Utility.mHelpList.GetCount() < 1)
				return;
			Utility.mHelpList.CurIdx = 0;
			mCurHelpPage = new HelpPage(Utility.mHelpList.GetItem(Utility.mHelpList.CurIdx));
			FillOutPage();

			//activate menu commands
			Utility.OnlyActiveCommands(
				Globals.CreateStringList("newscen", "exit", "about", "instruc"),
				Utility.mAllowDebugView);
		}

		public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
		{
			SurfaceItem si = base.GetMouseArea(aMouseState, out newX, out newY);
			if (si != null)
				return si;
			newX = -1;
			newY = -1;

			// The base class's areas take priority. A link's item index travels to
			// HandleMouseClick in newX, and the rectangle is left empty.
			newX = MouseInLinks(aMouseState);
			if (newX >= 0)
			{
				si = new SurfaceItem("link", new Rectangle());
				newY = -1;
				return si;
			}

			//do nothing
			return null;
		}

		private int MouseInLinks(MouseState aMouseState)
		{
			if (this.mCurHelpPage == null)
				return -1;

			// Returns the first item in page order that is under the mouse and has a non-empty
			// Link. Items without a link are passed over even when they overlap.
			for (int i = 0; i < this.mCurHelpPage.GetCount(); i++)
			{
				PageItem pi = this.mCurHelpPage.GetItem(i);
				if (pi.ItemRect.Contains(aMouseState.X, aMouseState.Y) &&
					pi.Link.Length > 0)
				{
					return i;
				}
			}

			return -1;
		}

		public override void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
		{
			int idx;
			string s;
			switch (aCurrentArea.NameValue)
			{
				case "link":
					// aCurrentX holds the item index that GetMouseArea found. An unknown link
					// leaves the current page in place.
					s = mCurHelpPage.GetItem(aCurrentX).Link;
					logger.Info(CLASS_NAME + ".HandleMouseClick: Clicked on link '" + s + "'");
					idx = Utility.mHelpList.FindLink(s);
					if (idx >= 0)
					{
						mCurHelpPage = Utility.mHelpList.GetItem(idx);
						FillOutPage();
					}
					else
					{
						logger.Info(CLASS_NAME + ".HandleMouseClick: Can't find link '" + s + "'");
					}
					break;
			}
		}

		//----------------------------------------------------------------
		public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
		{
			DrawUnder(gameTime, aSpriteBatch, aClientArea);

			if (mCurHelpPage == null)
				return;

			for (int i = 0; i < mCurHelpPage.GetCount(); i++)
			{
				mCurHelpPage.GetItem(i).Draw(gameTime, aSpriteBatch, Utility.mTextureList.GetTexture2D("white"));
			}
		}

		//----------------------------------------------------------------
		private void FillOutPage()
		{
			// These are running coordinates. Items with a non-negative value, or with the -1 code,
			// move them, so a later -2 item reuses them.
			int x = 100;
			int y = 100;
			PageItem pi;
			for (int i = 0; i < mCurHelpPage.GetCount(); i++)
			{
				pi = mCurHelpPage.GetItem(i);

				//y _must_ be calculated first since it relies on NOT
				//	having already been set centered
				//in previous method.
				this.SetDownCoord(pi, ref y);
				//x can be calculated in any order
				this.SetOverCoord(pi, ref x);

				//save over and down in original variables - this section
				//	unsets the original formats
				pi.SetItemLoc(pi.Over, pi.Down);

				// An item with a -6 coordinate also has its text loaded as a sky-blue title 50
				// pixels high.
				if (pi.Down == -6 || pi.Over == -6)
				{
					SpriteFont titleFont = Utility.GetArialBoldFont(6);
					mTitle.LoadSingleTitle(titleFont, ScreenDimensions.mClientWidth, 50, pi.Text, Color.SkyBlue);
				}
			}
			mCurHelpPage.Logit("", "FillOutPage: finish", LogLevel.Debug);
		}

		private void SetDownCoord(PageItem aPi, ref int aCurDown)
		{
			switch (aPi.Down)
			{
				// Only -1 and non-negative values move the running y. A -1 item goes 30 below the
				// last one, so from a start of 100 the first -1 item lands at 130 and the next at
				// 160. The -3, -4 and -5 codes set fixed positions without moving it.
				case -3:
					logger.Info(CLASS_NAME + ".SetDownCoord: CENTER_COORD invalid on down, set to 300");
					aPi.Down = 300;
					break;
				case -2:
					aPi.Down = aCurDown;
					break;
				case -1:
					aPi.Down = aCurDown + 30;
					aCurDown = aPi.Down;
					break;
				case -6:
					aPi.Down = -6;
					break;
				case -4:
					aPi.Down = 50;
					break;

				// This places the item 50 pixels above the bottom. With a client height of 600 and
				// text 20 high, Down becomes 530.
				case -5:
					Vector2 tmp = aPi.Font.MeasureString(aPi.Text);
					aPi.Down = ScreenDimensions.mClientHeight - (int)tmp.Y - 50;
					break;
				default:
					// Any other negative code is left as it is, with a warning.
					if (aPi.Down < 0)
					{
						logger.Warn(CLASS_NAME + ".SetDownCoord: invalid down coord " + aPi.Down + ", skipping...");
					}
					else
					{
						aCurDown = aPi.Down;
					}
					break;
			}
		}
		private void SetOverCoord(PageItem aPi, ref int aCurOver)
		{
			switch (aPi.Over)
			{
				case -3:

					// Items with a non-empty Image name are centred by their texture, and all
					// others by their measured text width.
					if ((aPi.Image != null) && (aPi.Image.Length > 0))
					{
						aPi.Over = Utility.CenterImageInClient(aPi.ImageTx);
					}
					else
					{
						aPi.Over = Utility.CenterTextInClient(aPi.Font, aPi.Text);
					}
					break;
				case -2:
					aPi.Over = aCurOver;
					break;
				case -1:
					// A -1 item goes back to the left edge and resets the running x to 0.
					aPi.Over = 0;
					aCurOver = aPi.Over;
					break;
				case -6:
					aPi.Over = -6;
					break;
				case -4:
					aPi.Over = 100;
					break;
				case -5:
					// This right-aligns the item 100 pixels from the edge. With a width of 800 and
					// text 200 wide, Over becomes 500.
					Vector2 tmp = aPi.Font.MeasureString(aPi.Text);
					aPi.Over = ScreenDimensions.mClientWidth - (int)tmp.X - 100;
					break;
				default:
					if (aPi.Over < 0)
					{
						logger.Warn(CLASS_NAME + ".SetOverCoord: invalid over coord " + aPi.Over + ", skipping...");
					}
					else
					{
						aCurOver = aPi.Over;
					}
					break;
			}

		}

	}
}
