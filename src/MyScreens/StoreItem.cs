/*
 * Represents one row of a scrolling shop list. Each row draws a collapsed header with its icon,
 * title, quantity and price, and animates open to show wrapped details and a buy button. Fonts and
 * sprite rectangles are static and shared by every item. LoadContent must run before any item is
 * built, because the constructor measures text with those fonts and lays out from
 * StoreItem.Height. Draw advances the open/close animation one step per call and records the row's
 * Position, which HandleTap, HandlePress and ComputeExtraYScroll use for hit tests and scrolling.
 * A tap on the buy area of an expanded row raises Tapped.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Main.Managers;
using SpriteSheetRuntime;

namespace MyScreens
{
	class StoreItem
	{
		public static int Width = 640;
		public static int Height = 51;
		public static int ScriollBarWidth = 6;

		public string Title;
		public string Details;
		public Rectangle Icon;
		public Rectangle IconLocked;
		public static Rectangle MoneyIcon;
		public static Rectangle CoinsIcon;
		public static Rectangle MoneyIconLocked;
		public static Rectangle CoinsIconLocked;
		public static Rectangle LockIcon;
		public static Rectangle UnLockIcon;
		public static Rectangle active_t;
		public static Rectangle active_b;
		public static Rectangle active_m;
		private Rectangle CurrentMoneyIcon; 
		private Rectangle CurrentLockIcon; 
		public static Rectangle BuyIcon;
		public static Rectangle BuyIconMoney;
		public static Rectangle BuyIconPr;
		public static Rectangle BuyIconMoneyPr;
		
		/// <summary>
		/// Picks which branch of Draw runs: the unlocked branch uses Icon and, only for
		/// UseWhenUnlocked types, shows price and buy button; the locked branch uses IconLocked and
		/// always draws the price.
		/// </summary>
		public bool UnLocked;
		public bool CanUse;
		/// <summary>
		/// 0 draws no lock badge, 1 draws LockIcon and 2 draws UnLockIcon, both at quantity_shift;
		/// other values draw nothing.
		/// </summary>
		public int ShowLock;
		public bool UseWhenUnlocked;


		private float price;
		public float Price
		{
			get
			{
				return this.price;
			}
			// Coin prices above zero are padded to two digits (5 becomes "05") and a zero coin
			// price gives an empty string; money prices use the default float format (0.99 stays
			// "0.99"). The constructor sets Price before MoneyType and then rewrites price_str,
			// price_color and both shifts itself, so this setter's layout matters only for later
			// assignments.
			set
			{
				this.price = value;
				if (this.MoneyType == StoreItemMoneyType.Coins)
				{
					if (this.price > 0)
					{
						this.price_str = this.price.ToString("00");
					}
					else
					{
						this.price_str = "";
					}
				}
				else
				{
					this.price_str = this.price.ToString();
				}

				// Recompute shift;
				if (this.CanUse == false)
				{
					this.price_color = CannnotUseColor;
				}
				this.price_shift = this.money_icon_shift + new Vector2(50, (StoreItem.Height - PriceFont.MeasureString(this.price.ToString()).Y) / 2.0f - 3.0f);

				if (this.MoneyType == StoreItemMoneyType.Money)
				{
					this.money_icon_shift.X -= 10;
					this.price_shift.X -= 20;
				}
			}
		}
        
        /// <summary>
        /// A value of -1 or lower hides the quantity label; the constructor only builds
        /// quantity_str and its shift when Quantity is above -1.
        /// </summary>
        public int Quantity;
		/// <summary>
		/// Returns the target height for the current pressed state, not the animated CurrentHeight,
		/// so a list can lay out rows for where the animation will end.
		/// </summary>
		public float ExpectedHeight()
		{
			if (this.IsItemPressed)
			{
				return Height + this.DetailsHeight;
			}
			return Height;
		}

		private Color TitleColor;
		private Color DetailsColor;
		private static SpriteFont TitleFont;
		private static SpriteFont DetailsFont;
		private static SpriteFont PriceFont;
		private static SpriteFont QuantityFont;
		private static Rectangle pixel;
		private static Rectangle Item;
		private static Rectangle ItemPr;
		/// <summary>
		/// Screen area that taps must fall inside, set by the owning list. While it keeps this
		/// initial -1 size, Contains rejects every point, so only the (-1,-1) sentinel tap gets
		/// past the check in HandleTap.
		/// </summary>
		public static Rectangle Viewport = new Rectangle(-1,-1,-1,-1);
		private Vector2 ScreenSize;

		private Vector2 title_shift;
		private Vector2 details_shift;
		private Vector2 quantity_shift;
		private Vector2 quantity_str_shift;
		private Vector2 icon_shift;
		private Vector2 buy_icon_shift;
		private Vector2 price_shift;
		private Vector2 money_icon_shift;

		public StoreItemMoneyType MoneyType;
		public StoreItemType Type;
		Color price_color;

		bool is_item_pressed = false;
		public event EventHandler<EventArgs> Tapped;

		public bool IsItemPressed
		{
			get
			{
				return this.is_item_pressed;
			}
			set
			{
				// Only a real change of state starts the animation: opening sets a positive step,
				// closing a negative one, and Draw applies it to CurrentHeight each frame until a
				// limit is reached.
				if (this.is_item_pressed == false && value == true)
				{
					this.current_step = this.step;
				}
				else if (this.is_item_pressed == true && value == false)
				{
					this.current_step = -this.step;
				}
				this.is_item_pressed = value;
			}
		}

		Vector2 Position;
		public bool IsPressed;

		/// <summary>
		/// Pixels added or removed per Draw call. With Height 51 and DetailsHeight 50, opening
		/// takes five frames (51, 61, ... 101).
		/// </summary>
		float step = 10;
		float DetailsHeight = 50;
		/// <summary>
		/// Animated row height, kept between StoreItem.Height and StoreItem.Height + DetailsHeight
		/// by Draw.
		/// </summary>
		public float CurrentHeight = StoreItem.Height;
		float current_step = 0;
		public string price_str = "";
		string locked_details_msg = "";
		
		Rectangle ItemRect;

		string quantity_str;

		static SpriteSheet SpriteSheet;

        /// <summary>
        /// show_lock feeds ShowLock; active feeds UnLocked; canuse feeds CanUse and selects the
        /// grey title and price plus the locked money icon when false.
        /// </summary>
        public StoreItem(Rectangle icon, Rectangle icon_locked, string title, string details, float price, int quantity, StoreItemMoneyType mtype, StoreItemType type, 
			bool active, bool canuse, int show_lock = 0)
		{
			this.Icon = icon;
			this.IconLocked = icon_locked;
			this.Title = title;
			this.Details = details;
			this.UnLocked = active;

			this.Price = price;
            this.MoneyType = mtype;

			this.Type = type;


			this.CanUse = canuse;
			this.ShowLock = show_lock;
			this.Quantity = quantity;

			this.TitleColor = Color.White;
			this.DetailsColor = Color.White;

			// The message replaces the details text in Draw when the item is locked and cannot be
			// used.
			if (Main.Managers.SettingsManager.SuperAttacksUnlockLevel(type) > 0)
			{
				this.locked_details_msg = Main.Managers.SettingsManager.SuperAttacksUnlockLevelMsg(type);
			}

            // Rows are laid out 5 pixels narrower than Width; money icon, price and buy button are
            // placed from this right edge.
            int shop_item_width = StoreItem.Width - 5;
			// Centres the title text vertically in the collapsed row height.
			this.title_shift = new Vector2(130, (StoreItem.Height - TitleFont.MeasureString(this.Title).Y) / 2.0f);
            // Centres the icon inside a 70-pixel column at the left of the row.
            this.icon_shift = new Vector2((70 - this.Icon.Width) / 2, (StoreItem.Height - icon.Height) / 2);
			if (this.Quantity > -1)
			{
				// For example, quantity 3 gives "X03" and 12 gives "X12".
				this.quantity_str = "X" + this.Quantity.ToString("00");
				this.quantity_str_shift = new Vector2(70, (40 - QuantityFont.MeasureString(this.quantity_str).Y/2.0f)/2.0f);
			}

			if (this.CanUse)
			{
				this.CurrentLockIcon = UnLockIcon;
			}
			else
			{
				this.CurrentLockIcon = LockIcon;	
			}

			this.quantity_shift = new Vector2(70, (42 - this.CurrentLockIcon.Height) / 2 + 5);

            // The buy button sits below the header row, centred vertically in the 50-pixel details
            // band, so it is only reachable once the row is expanded.
            this.buy_icon_shift = new Vector2(shop_item_width - 110, StoreItem.Height + (this.DetailsHeight - BuyIcon.Height) / 2.0f);
			this.ItemRect = new Rectangle((int)this.Position.X, (int)this.Position.Y, shop_item_width, (int)this.CurrentHeight);
			// Wraps the details to the width left of the price and buy column; with Width 640 that
			// is 635 - 160 = 475 pixels.
			this.Details = ParseText(DetailsFont, this.Details, shop_item_width - 120 - 40);
			this.details_shift = new Vector2(40, StoreItem.Height + 5);

			if (mtype == StoreItemMoneyType.Coins)
			{
				this.price_color = new Color(79, 244, 255, 255);
				if (price > 0)
				{
					this.price_str = price.ToString("00");
				}
				this.CurrentMoneyIcon = StoreItem.CoinsIcon;
			}
			else
			{
				if (price > 0)
				{
					this.price_str = price.ToString();
				}
				this.price_color = new Color(255, 255, 68, 255);
				this.CurrentMoneyIcon = StoreItem.MoneyIcon;
			}

			if (CanUse == false)
			{
				this.price_color = CannnotUseColor;
				this.TitleColor = CannnotUseColor;

				if (mtype == StoreItemMoneyType.Coins)
				{
					this.CurrentMoneyIcon = StoreItem.CoinsIconLocked;
				}
				else
				{
					this.CurrentMoneyIcon = StoreItem.MoneyIconLocked;
				}
			}

			// With Width 640 the money icon starts at x 533. For Money items the icon moves to 523
			// and price_shift.X to 563, though Draw uses only price_shift.Y and places the price
			// at money_icon_shift.X.
			this.money_icon_shift = new Vector2(shop_item_width-120+18, (StoreItem.Height - this.CurrentMoneyIcon.Height) / 2);
			this.price_shift = this.money_icon_shift + new Vector2(50, (StoreItem.Height - PriceFont.MeasureString(this.price.ToString()).Y) / 2.0f-3.0f);

			if (mtype == StoreItemMoneyType.Money)
			{
				this.money_icon_shift.X -= 10;
				this.price_shift.X -= 20;
			}

            this.UseWhenUnlocked = false;
            // These consumable and coin-pack types show their price and buy button even when
            // unlocked; other unlocked types show neither.
            if (this.Type == StoreItemType.VAAttackTimes ||
                this.Type == StoreItemType.AAAttackTimes ||
                this.Type == StoreItemType.FAAttackTimes ||   
                this.Type == StoreItemType.PowerPack ||      
                this.Type == StoreItemType.NBAttack1Times ||
                this.Type == StoreItemType.VAAttackTimes5 ||
                this.Type == StoreItemType.AAAttackTimes5 ||
                this.Type == StoreItemType.FAAttackTimes5 ||
                this.Type == StoreItemType.NBAttack1Times5 ||
                this.Type == StoreItemType.Coins1 ||
                this.Type == StoreItemType.Coins2 ||
                this.Type == StoreItemType.Coins3)
              
            {
                this.UseWhenUnlocked = true;
            }


		}

		/// <summary>
		/// Greedy word wrap that returns the text with '\n' line breaks. Splitting on spaces and
		/// newlines yields empty entries for repeated separators, which are skipped. A word moves
		/// to a new line when adding it to a non-empty line would measure wider than width + 5. Any
		/// word ending in '.' also ends its line, so each sentence starts on a new line.
		/// </summary>
		string ParseText(SpriteFont font, string text, int width)
		{
			string line = string.Empty;
			string returnString = string.Empty;
			char[] spaces = new[] { ' ', '\n' };
			var words = text.Split(spaces);

			foreach (string word in words)
			{
				if (word == "")
				{
					continue;
				}

				if (line.Length > 0)
				{
					// The line already carries a trailing space, so the measured string is what
					// would be drawn. With width 475, if "Deals more damage " plus "to" measures
					// 490 it exceeds 480, and the line is flushed before "to".
					if (font.MeasureString(line + word).Length() > (width + 5))
					{
						returnString = returnString + line + '\n';
						line = string.Empty;
					}
				}

				line = line + word;
				if ( (line.Length > 0) && (line[line.Length-1] == '.'))
				{
					returnString = returnString + line + '\n';
					line = string.Empty;
				}
				else
					line= line + ' ';
			}

			return returnString + line;
		}

		/// <summary>
		/// Must run before any item is constructed. It binds the shared sprite sheet, loads the
		/// four shop fonts and looks up every shared source rectangle by name.
		/// </summary>
		public static void LoadContent(ContentManager content, SpriteSheet sprite_sheet)
		{
			SpriteSheet = sprite_sheet;
			TitleFont= content.Load<SpriteFont>("Fonts/ShopTitle");			
			DetailsFont = content.Load<SpriteFont>("Fonts/ShopDetails");
			PriceFont = content.Load<SpriteFont>("Fonts/ShopPrice");
			QuantityFont = content.Load<SpriteFont>("Fonts/ShopQuantity");



			pixel = SpriteSheet.SourceRectangle("pixel");
			Item = SpriteSheet.SourceRectangle("Item");
			ItemPr = SpriteSheet.SourceRectangle("ItemPr");

			BuyIcon = SpriteSheet.SourceRectangle("BuyCoins");
			BuyIconMoney = SpriteSheet.SourceRectangle("BuyMoney");

			BuyIconPr = SpriteSheet.SourceRectangle("BuyCoinsPr");
			BuyIconMoneyPr = SpriteSheet.SourceRectangle("BuyMoneyPr");

			StoreItem.MoneyIcon = SpriteSheet.SourceRectangle("MoneyIcon");
			StoreItem.CoinsIcon = SpriteSheet.SourceRectangle("Coins");
			StoreItem.MoneyIconLocked = SpriteSheet.SourceRectangle("MoneyLocked");
			StoreItem.CoinsIconLocked = SpriteSheet.SourceRectangle("CoinsLocked");


			StoreItem.LockIcon = SpriteSheet.SourceRectangle("LockedIcon");
			StoreItem.UnLockIcon = SpriteSheet.SourceRectangle("UnlockedIcon");

			StoreItem.active_b = sprite_sheet.SourceRectangle("ShopSelectionBottom");
			StoreItem.active_t = sprite_sheet.SourceRectangle("ShopSelectionTop");
			StoreItem.active_m = sprite_sheet.SourceRectangle("ShopSelectionMiddle");

			// Overrides the default of 51, so all later layout uses the height of the pressed row
			// sprite.
			StoreItem.Height = StoreItem.ItemPr.Height;
		}

		public virtual void OnTapped()
		{
			if (this.Tapped != null)
			{
				Tapped(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// position is stored and reused by the hit tests, so taps are checked against where the
		/// item was last drawn. alpha fades every sprite and string, and active adds the selection
		/// frame.
		/// </summary>
		public void Draw(SpriteBatch sprite_batch, Vector2 position, float alpha, bool active)
		{
			this.Position = position;

			// Advances the open/close animation and clamps it, zeroing the step at either limit so
			// the height stays put until IsItemPressed changes again.
			this.CurrentHeight += this.current_step;
			if (this.CurrentHeight >= StoreItem.Height + this.DetailsHeight)
			{
				this.CurrentHeight = StoreItem.Height + this.DetailsHeight;
				this.current_step = 0;
			}
			else if (this.CurrentHeight <= StoreItem.Height)
			{
				this.CurrentHeight = StoreItem.Height;				
				this.current_step = 0;
			}		

			ItemRect = new Rectangle((int)this.Position.X, (int)this.Position.Y, (int)StoreItem.Width, (int)CurrentHeight);

			if (this.UnLocked)
			{
				// While expanded or animating, the pressed sprite is stretched to the animated
				// rectangle; a fully collapsed row draws the normal sprite at its own size.
				if (this.IsItemPressed || this.CurrentHeight != StoreItem.Height)
				{
					sprite_batch.Draw(StoreItem.SpriteSheet.Texture, ItemRect, ItemPr, Color.White * alpha);
				}
				else
				{
					//Just draw.
					sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position, Item, Color.White * alpha);
				}

				sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + icon_shift, Icon, Color.White * alpha);
				sprite_batch.DrawString(TitleFont, Title, position +title_shift, TitleColor * alpha);
				// Details appear only at full height, so they never spill outside the row during
				// the animation.
				if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight)
				{
					sprite_batch.DrawString(DetailsFont, Details, position + details_shift, DetailsColor * alpha);
				}

                if (this.Quantity > -1)
                {
                    sprite_batch.DrawString(QuantityFont, quantity_str, position +this.quantity_str_shift, Color.White * alpha);
                }


                if (this.UseWhenUnlocked)
                {
                    if (this.MoneyType == StoreItemMoneyType.Coins)
                    {
                        if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight)
                        {
                            if (this.IsPressed)
                            {
                                sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconPr, Color.White * alpha);
                            }
                            else
                            {
                                sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIcon, Color.White * alpha);
                            }
                        }
                    }
                    else
                    {
                        if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight)
                        {
                            if (this.IsPressed)
                            {
                                sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconMoneyPr, Color.White * alpha);
                            }
                            else
                            {
                                sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconMoney, Color.White * alpha);
                            }
                        }

                    }


                    sprite_batch.DrawString(PriceFont, this.price_str, position + new Vector2(this.money_icon_shift.X, this.price_shift.Y), this.price_color * alpha);
                }
            }
            else //Locked
            {
				// Same background choice as the unlocked branch.
				if (this.IsItemPressed || this.CurrentHeight != StoreItem.Height)
				{
					sprite_batch.Draw(StoreItem.SpriteSheet.Texture, ItemRect, ItemPr, Color.White * alpha);				
				}
				else
				{
                    sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position, Item, Color.White * alpha);
                }

                // The locked icon is drawn at 80 percent opacity on top of the fade.
                sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + icon_shift, IconLocked, Color.White * 0.8f * alpha);

				
				sprite_batch.DrawString(TitleFont, Title, position +title_shift, TitleColor * alpha);
				if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight)
				{
					// Usable locked items show their normal details; the others show the
					// unlock-level message built in the constructor.
					if (this.CanUse == true)
					{
						sprite_batch.DrawString(DetailsFont, Details, position + details_shift, TitleColor * alpha);
					}
					else
					{
						sprite_batch.DrawString(DetailsFont, this.locked_details_msg, position + details_shift, TitleColor * alpha);
					}
				}

				if (this.MoneyType == StoreItemMoneyType.Coins)
				{
					// Locked items show a buy button only when they can be used and the row is
					// fully open; IsPressed picks the pressed sprite.
					if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight && this.CanUse == true)
					{
						if (this.IsPressed)
						{
							sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconPr, Color.White * alpha);
						}
						else
						{
							sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIcon, Color.White * alpha);
						}
					}
				}
				else
				{
					if (this.CurrentHeight == StoreItem.Height + this.DetailsHeight && this.CanUse == true)
					{
						if (this.IsPressed)
						{
							sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconMoneyPr, Color.White * alpha);
						}
						else
						{
							sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + buy_icon_shift, BuyIconMoney, Color.White * alpha);
						}

					}
				}
                sprite_batch.DrawString(PriceFont, this.price_str, position + new Vector2(this.money_icon_shift.X, this.price_shift.Y), this.price_color * alpha);
			}

			if (this.ShowLock != 0)
			{
				if (this.ShowLock == 1)
				{
					sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + quantity_shift, LockIcon, Color.White * alpha);
				}
				else
				if (this.ShowLock == 2)
				{
					sprite_batch.Draw(StoreItem.SpriteSheet.Texture, position + quantity_shift, UnLockIcon, Color.White * alpha);
				}
			}
		
			
			// The selection frame stretches the middle piece over the whole row, less 6 pixels on
			// the right, then overlays the top piece along the top edge and the bottom piece along
			// the bottom edge of the animated height.
			if (active)
			{
				Rectangle rect = this.ItemRect;
				rect.Width -= 6;

				sprite_batch.Draw(StoreItem.SpriteSheet.Texture, rect, active_m, Color.White * alpha);
				rect.Height = StoreItem.active_t.Height;
				sprite_batch.Draw(StoreItem.SpriteSheet.Texture, rect, active_t, Color.White * alpha);
				rect.Y += (this.ItemRect.Height - StoreItem.active_b.Height);
				sprite_batch.Draw(StoreItem.SpriteSheet.Texture, rect, active_b, Color.White * alpha);
			}

		}


		/// <summary>
		/// Makes a locked item buyable without unlocking it: the Draw branch stays locked but the
		/// buy button appears. Its price colours differ from the constructor's, and a zero coin
		/// price formats as "00" here instead of empty.
		/// </summary>
		public void UnlockToBuy()
		{
			this.CurrentLockIcon = UnLockIcon;

			this.CanUse = true;
			this.TitleColor = Color.White;
			if (this.MoneyType == StoreItemMoneyType.Coins)
			{
				this.price_color = new Color(125, 233, 255, 255);
				this.price_str = this.Price.ToString("00");
				this.CurrentMoneyIcon = StoreItem.CoinsIcon;
			}
			else
			{
				this.price_str = this.Price.ToString();
				this.price_color = new Color(255, 253, 144, 255);
				this.CurrentMoneyIcon = StoreItem.MoneyIcon;
			}

		}

		/// <summary>
		/// Like UnlockToBuy, but also sets UnLocked so Draw switches to the unlocked branch.
		/// </summary>
		public void Unlock()
		{
			this.CurrentLockIcon = UnLockIcon;

			this.UnLocked = true;
			this.CanUse = true;
			this.TitleColor = Color.White;
			if (this.MoneyType == StoreItemMoneyType.Coins)
			{
				this.price_color = new Color(125, 233, 255, 255);
				this.price_str = this.Price.ToString("00");
				this.CurrentMoneyIcon = StoreItem.CoinsIcon;
			}
			else
			{
				this.price_str = this.Price.ToString();
				this.price_color = new Color(255, 253, 144, 255);
				this.CurrentMoneyIcon = StoreItem.MoneyIcon;
			}

		}


		/// <summary>
		/// Only the text is updated; the label position computed in the constructor is kept.
		/// </summary>
		public void UpdateQuantity(int q)
		{
			this.Quantity = q;
			this.quantity_str = "X" + this.Quantity.ToString("00");
		}

		/// <summary>
		/// Returns how far the list must scroll for this item to be fully visible when expanded: a
		/// negative amount when its top is above the viewport, a positive amount when its expanded
		/// bottom is below. The expanded height is used whatever the current state. Example:
		/// viewport Y 100, height 400, item at Y 460 with heights 51 and 50 gives a bottom of 561
		/// and returns 61.
		/// </summary>
		public float ComputeExtraYScroll()
		{
			if (this.Position.Y < Viewport.Y)
			{
				return this.Position.Y - Viewport.Y;
			}
			else 
			if (this.Position.Y + StoreItem.Height + DetailsHeight>Viewport.Y+Viewport.Height)
			{
				return this.Position.Y + StoreItem.Height + DetailsHeight - Viewport.Y - Viewport.Height;
			}
			return 0;
		}
		
        //0 => didn't handle
        //1 => item expand
        //2 => pressed buy
        //3 => item shrink
        public virtual int HandleTap(Vector2 tap)
        {
            // Taps come in screen pixels and are scaled down to layout space; the (-1,-1) sentinel
            // is left unscaled so it stays recognisable.
            if (SettingsManager.IsRetinaDisplay)
            {
                if (tap != new Vector2(-1))
                {
                    tap = tap / SettingsManager.RetinaScaleFactor;
                }
            }
            
            Point p = new Point((int) tap.X, (int) tap.Y);
            // The sentinel skips the viewport check. It also counts as a hit on a collapsed row
            // (result 1) and, because the buy check comes first, as a buy on an expanded one
            // (result 2).
            if (tap != new Vector2(-1) && !StoreItem.Viewport.Contains(p))
            {
                return 0;
            }
            
            if (!this.IsItemPressed)
            {
                // The row hit test uses the full Width and the animated height at the position
                // from the last Draw.
                if ((tap.X >= this.Position.X && tap.Y >= this.Position.Y &&
                    tap.X <= this.Position.X + StoreItem.Width && tap.Y <= this.Position.Y + this.CurrentHeight)
                    ||
                    tap == new Vector2(-1))
                {
                	this.IsItemPressed = true;
					MusicManager.PlaySoundEffect("ShopPurchaseInfo");
                    return 1;
                }
            }
            else
            {
                // The buy area is tested before the row so a tap on the button buys instead of
                // collapsing. The button size always comes from BuyIcon, for money items too.
                Vector2 buy_loc = this.Position + buy_icon_shift;
                if ((tap.X >= buy_loc.X && tap.Y >= buy_loc.Y && tap.X <= buy_loc.X + StoreItem.BuyIcon.Width &&
                    tap.Y <= buy_loc.Y + StoreItem.BuyIcon.Height) || tap == new Vector2(-1))
                {
                    // Subscribers are notified before the row starts collapsing.
                    this.OnTapped();
                    this.IsItemPressed = false;
                    return 2;
                }
                else
                    if ((tap.X >= this.Position.X && tap.Y >= this.Position.Y &&
                        tap.X <= this.Position.X + StoreItem.Width && tap.Y <= this.Position.Y + this.CurrentHeight) ||
                        tap == new Vector2(-1))
                    {
                        this.IsItemPressed = false;
                        return 3;
                    }
            }

            return 0;
        }

		/// <summary>
		/// Tracks a touch held on the buy button so Draw can show the pressed sprite. Unlike
		/// HandleTap, there is no sentinel and the buy area is tested whether or not the row is
		/// expanded. Any press outside the viewport returns false and leaves IsPressed unchanged.
		/// </summary>
		public bool HandlePress(Vector2 tap)
		{
            if (SettingsManager.IsRetinaDisplay)
            {
                tap = tap / SettingsManager.RetinaScaleFactor;
            }
            
            Point p = new Point((int)tap.X, (int)tap.Y);
			if (!StoreItem.Viewport.Contains(p))
			{
				return false;
			}

            
            Vector2 buy_loc = this.Position + buy_icon_shift;
            if (tap.X >= buy_loc.X && tap.Y >= buy_loc.Y && tap.X <= buy_loc.X + StoreItem.BuyIcon.Width && tap.Y <= buy_loc.Y + StoreItem.BuyIcon.Height)
            {
                this.IsPressed = true;
                return true;
            }
            
			this.IsPressed = false;
			return false;            
		}

		/// <summary>
		/// Grey used for the title and price of items that cannot be used; the constructor and
		/// Price setter apply it when CanUse is false.
		/// </summary>
		static Color CannnotUseColor = new Color(100, 100, 100);


	}
}
