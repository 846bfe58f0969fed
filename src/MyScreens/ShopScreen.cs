/*
 * Builds and runs a scrollable store list: items bought with real money, and items bought with the
 * in-game coin balance that unlock attacks or add charges to them. Activate works out every frame
 * rectangle from the screen size and the sprite sheet, then builds the items from SettingsManager
 * flags in LoadStoreItems and sizes the scrollTracker canvas from their heights. HandleInput sends
 * touch, tap gestures, mouse clicks and gamepad select to the items, and each item's Tapped event
 * lands in store_item_tapped. That handler changes SettingsManager and calls UpdateShopData, which
 * recomputes every item's lock, buyable and quantity state. Draw stacks the items by their current
 * heights and then draws the frame pieces over them; extra_scroll carries a pending scroll from
 * input to the next Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using System.Collections.ObjectModel;
using Main.Managers;

using Ouya.Console.Api;
  


using SpriteSheetRuntime;


using Main.Screens;
using System.Threading.Tasks;
using UserInterfaceSample.Controls;



using Main;
using Android.Content;
using Android.Widget;
using GameStateManagementSample;


namespace MyScreens
{	

	class ShopScreen : GameStateManagementSample.PhoneMenuScreen
	{

		const float Friction = .90f;

		Rectangle pixel;
		
		
		
		/// <summary>
		/// Source rectangles for the inner list panel: the fill, then the top and bottom caps.
		/// Activate loads them, and Draw stretches each one over its matching bkg_middle rectangle.
		/// </summary>
		Rectangle background_m;
		Rectangle background_t;
		Rectangle background_b;

		/// <summary>
		/// The second frame set, ending in 1. Draw paints it after the list and the inner frame, so
		/// it lies on top of them; background_fill covers the strips above and below its middle
		/// column.
		/// </summary>
		Rectangle background1;
		Rectangle background_m1;
		Rectangle background_t1;
		Rectangle background_b1;
		Rectangle background_fill;

		Rectangle background_left1;
		Rectangle background_left_top1;
		Rectangle background_left_bottom1;
		Rectangle background_right1;
		Rectangle background_right_top1;
		Rectangle background_right_bottom1;
		Rectangle background_top1;
		Rectangle background_bottom1;

		/// <summary>
		/// Screen rectangles for the inner panel's top and bottom caps. Both are pinned to
		/// bkg_middle's top and bottom edges, at the source sprites' natural size.
		/// </summary>
		Rectangle bkg_middle_t;
		Rectangle bkg_middle_b;


		/// <summary>
		/// Screen rectangles for the outer frame. They split the screen into a 3x3 grid around
		/// bkg_middle1 so that the nine pieces tile the full screen with no gap.
		/// </summary>
		Rectangle bkg_left1;
		Rectangle bkg_left_top1;
		Rectangle bkg_left_bottom1;
		Rectangle bkg_right1;
		Rectangle bkg_right_top1;
		Rectangle bkg_right_bottom1;
		Rectangle bkg_top1;
		Rectangle bkg_bottom1;

		Rectangle bkg_middle1;
		Rectangle bkg_middle_t1;
		Rectangle bkg_middle_b1;

		/// <summary>
		/// Strips that fill the middle column above bkg_middle_t1 and below bkg_middle_b1, out to
		/// the screen edges.
		/// </summary>
		Rectangle bkg_middle_fill1;
		Rectangle bkg_middle_fill2;



		/// <summary>
		/// Coin icon drawn to the left of the balance text in the header.
		/// </summary>
		Rectangle Coins;
		/// <summary>
		/// Scroll bar pieces: the stretched middle, the track behind it, and the top and bottom
		/// caps. Draw keeps the caps at natural height and stretches the middle between them.
		/// </summary>
		Rectangle scroll_bar;
		Rectangle scroll_bar_bkg;
		Rectangle scroll_bar_t;
		Rectangle scroll_bar_b;
		/// <summary>
		/// Top-left of the first list item. Activate sets X; Draw rewrites Y on every frame from
		/// the tracker's view rectangle.
		/// </summary>
		Vector2 position;
		Vector2 position1;
		Vector2 position_text;
		/// <summary>
		/// Holds the canvas and view rectangles, ViewOrigin, UnclampedViewOrigin and the ScrollBar
		/// geometry that Draw reads. Its canvas size is refreshed every frame from ComputeSize.
		/// </summary>
		ScrollTracker scrollTracker = new ScrollTracker();
		/// <summary>
		/// Visible list area inside the inner panel. The same rectangle goes to the scroll tracker
		/// and to StoreItem.Viewport, anchors the scroll bar and bounds the two empty-space bands.
		/// </summary>
		Rectangle ViewRect;
		Color ColorViewRect = Color.FromNonPremultiplied(200, 0, 0, 32);
		/// <summary>
		/// Order here is draw order and also the index space for ActiveButton and ButtonsNum, so
		/// reordering the items changes gamepad navigation.
		/// </summary>
		public ObservableCollection<StoreItem> shop_data;

		Vector2 bkg_pos = Vector2.Zero;

		/// <summary>
		/// Offsets subtracted from the layout constants in Activate. With y = 35, ViewRect.Y
		/// becomes bkg_middle.Y + 92 - 35 = bkg_middle.Y + 57.
		/// </summary>
		int x = 46;
		int y = 35;
		SpriteSheet sprite_sheet;


		/// <summary>
		/// References to the real-money items, kept next to their list entries. UnlockAds reaches
		/// the full-game entry through full_game.
		/// </summary>
		StoreItem full_game;
		StoreItem disable_add;
		StoreItem disks15;
		StoreItem disks45;
		StoreItem disks100;
        Task<IList<Product>> TaskRequestProducts;
        Task<bool> TaskRequestPurchase;
        DateTime begin, end, end1;



		/// <summary>
		/// Mouse state from the previous frame. Comparing it with the current state turns a press
		/// then release into one click. It is only stored when no touch or gesture consumed the
		/// input that frame.
		/// </summary>
		MouseState lastMouseStare;
		/// <summary>
		/// Current mouse position as a vector, handed to the item press and tap tests.
		/// </summary>
		Vector2 curRect;
        /// <summary>
        /// ActiveButton as of the last frame's input. A change triggers an automatic scroll to the
        /// newly selected item.
        /// </summary>
        int ActiveButtonOld;

		/// <summary>
		/// Pending vertical scroll set by input. The next Draw adds it to the tracker's ViewOrigin
		/// and resets it to 0.
		/// </summary>
		float extra_scroll;

		string m_uniquePurchaseId = string.Empty;
		
		float kkk = 1f;

		/// <summary>
		/// Empty base title; the header art is drawn by Draw instead. The enabled gestures include
		/// Tap, which is the only gesture HandleInput acts on.
		/// </summary>
		public ShopScreen()
			: base("")
		{
			DrawBackground = false;
			DrawStripes = true;
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
			EnabledGestures =
			GestureType.Tap |
			GestureType.DoubleTap |
			GestureType.Hold |
			GestureType.HorizontalDrag;
			// Label for the gamepad Y action. OnGamepadYButton opens the promo code screen.
			YButton = "promo code";
			
			BackText = "back";
			
			ShowExitButton = false;
		}

		/// <summary>
		/// Shows a message screen for error code 0 (connection) or 1 (purchase). Any other value
		/// shows nothing.
		/// </summary>
		public void ErrorMsg(int err)
		{
			if(err == 0)
				ScreenManager.AddScreen(new MessageScreen("Connection problem", new string[] { "please check your internet connection" }), ControllingPlayer);
			else if(err == 1)
				ScreenManager.AddScreen(new MessageScreen("Error while purchasing", new string[] { "please try again later" }), ControllingPlayer);
		}

		/// <summary>
		/// Opens the promo code entry screen over this one. OnGamepadYButton does the same.
		/// </summary>
		void SubmitePromoCode_Tapped(object sender, EventArgs e)
		{
			ScreenManager.AddScreen(new PromoCodeInput(), ControllingPlayer);

		}
		/// <summary>
		/// Builds a fresh shop_data collection on each call, so any earlier items drop out of the
		/// list. The sixth constructor argument is -1 for single unlocks, -2 for gem packs, and the
		/// live charge counter for the +1 and +5 items. The last two arguments come from
		/// SettingsManager: the negated Locked flag and a usability condition. Every item gets
		/// store_item_tapped as its Tapped handler and a ShowLock code from GetLockVisibility.
		/// </summary>
		void LoadStoreItems()
		{
			shop_data = new ObservableCollection<StoreItem>();
			// The menu sprite sheet supplies every icon's normal and locked source rectangle by
			// name.
			sprite_sheet = this.ScreenManager.MenuTexure;

			// Real-money item priced from SettingsManager.LevelPackPrice. Its flag argument
			// becomes true once the level pack is no longer locked.
			StoreItem full_game = new StoreItem(
				sprite_sheet.SourceRectangle("LevelPack"),
				sprite_sheet.SourceRectangle("LevelPackLd"),
				"Full Game",
				"All currently available levels and all additional levels and upgrades",
				SettingsManager.LevelPackPrice,
				-1,
				StoreItemMoneyType.Money,
				StoreItemType.Level, !SettingsManager.LevelPackLocked, true);

			full_game.Tapped += store_item_tapped;
			full_game.ShowLock = GetLockVisibility(full_game.Type);
			shop_data.Add(full_game);
			// Kept in a field so UnlockAds can unlock this exact instance after a purchase.
			this.full_game = full_game;

			// The gem packs always pass true, true for the two flags. Their types Coins1..Coins3
			// map to purchase screen indices 1..3 in store_item_tapped.
			StoreItem disks15 = new StoreItem(
				sprite_sheet.SourceRectangle("Coins15"),
				sprite_sheet.SourceRectangle("CoinsLocked"),
				"15 gems",
				"+15 additional gems",
				SettingsManager.EnergyDisks1Price,
				-2,
				StoreItemMoneyType.Money,
				StoreItemType.Coins1,
				true, true);

			disks15.Tapped += store_item_tapped;
			disks15.ShowLock = GetLockVisibility(disks15.Type);
			shop_data.Add(disks15);
			this.disks15 = disks15;

			StoreItem disks45 = new StoreItem(
				sprite_sheet.SourceRectangle("Coins45"),
				sprite_sheet.SourceRectangle("CoinsLocked"),
				"45 gems",
				"+45 additional gems",
				SettingsManager.EnergyDisks2Price,
				-2,
				StoreItemMoneyType.Money,
				StoreItemType.Coins2,
				true, true);

			disks45.Tapped += store_item_tapped;
			disks45.ShowLock = GetLockVisibility(disks45.Type);
			shop_data.Add(disks45);
			this.disks45 = disks45;

			StoreItem disks100 = new StoreItem(
				sprite_sheet.SourceRectangle("Coins100"),
				sprite_sheet.SourceRectangle("CoinsLocked"),
				"100 gems",
				"+100 additional gems",
				SettingsManager.EnergyDisks3Price,
				-2,
				StoreItemMoneyType.Money,
				StoreItemType.Coins3,
				true, true);

			disks100.Tapped += store_item_tapped;
			disks100.ShowLock = GetLockVisibility(disks100.Type);
			shop_data.Add(disks100);
			this.disks100 = disks100;



			// Single-target coin items are priced 0. store_item_tapped's Coins >= Price test
			// therefore passes whenever the balance is not negative.
			StoreItem AOAttack = new StoreItem(
				sprite_sheet.SourceRectangle("AOButton"),
				sprite_sheet.SourceRectangle("AOButtonLd"),
				"Fire Asteroid",
				"Decreases the energy of enemy towers by 10 units",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.AOAttack, !SettingsManager.AsteroidAttackLocked, SettingsManager.AsteroidAttackCanUse);

			AOAttack.Tapped += store_item_tapped;
			AOAttack.ShowLock = GetLockVisibility(AOAttack.Type);
			shop_data.Add(AOAttack);


			StoreItem FOAttack = new StoreItem(
				sprite_sheet.SourceRectangle("FOButton"),
				sprite_sheet.SourceRectangle("FOButtonLd"),
				"Ice Asteroid",
				"Stops energy regeneration of enemy towers for 10 seconds",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.FOAttack, !SettingsManager.FreezeAttackLocked, SettingsManager.FreezeAttackCanUse);

			FOAttack.Tapped += store_item_tapped;
			FOAttack.ShowLock = GetLockVisibility(FOAttack.Type);
			shop_data.Add(FOAttack);

			StoreItem VOAttack = new StoreItem(
				sprite_sheet.SourceRectangle("VOButton"),
				sprite_sheet.SourceRectangle("VOButtonLd"),
				"Toxic Asteroid",
				"Drains energy from enemy towers for 10 seconds",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.VOAttack, !SettingsManager.VirusAttackLocked, SettingsManager.VirusAttackCanUse);

			VOAttack.Tapped += store_item_tapped;
			VOAttack.ShowLock = GetLockVisibility(VOAttack.Type);
			shop_data.Add(VOAttack);

			// Storm items can only be used once the matching single-target attack is unlocked. The
			// last argument is false while AsteroidAttackLocked is true, even if
			// AsteroidAttackAllCanUse is set.
			StoreItem AAAttack = new StoreItem(
				sprite_sheet.SourceRectangle("AAButton"),
				sprite_sheet.SourceRectangle("AAButtonLd"),
				"Fire Storm",
				"Decreases the energy of all enemy towers by 10 units",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.AAAttack, !SettingsManager.AsteroidAttackAllLocked, 
				(SettingsManager.AsteroidAttackLocked == false) && SettingsManager.AsteroidAttackAllCanUse);

			AAAttack.Tapped += store_item_tapped;
			AAAttack.ShowLock = GetLockVisibility(AAAttack.Type);
			shop_data.Add(AAAttack);


			StoreItem FAAttack = new StoreItem(
				sprite_sheet.SourceRectangle("FAButton"),
				sprite_sheet.SourceRectangle("FAButtonLd"),
				"Ice Storm",
				"Stops energy regeneration of all enemy towers for 10 seconds",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.FAAttack, !SettingsManager.FreezeAttackAllLocked, 
				(SettingsManager.FreezeAttackLocked == false) && SettingsManager.FreezeAttackAllCanUse);

			FAAttack.Tapped += store_item_tapped;
			FAAttack.ShowLock = GetLockVisibility(FAAttack.Type);
			shop_data.Add(FAAttack);


			StoreItem VAAttack = new StoreItem(
				sprite_sheet.SourceRectangle("VAButton"),
				sprite_sheet.SourceRectangle("VAButtonLd"),
				"Toxic Storm",
				"Drains energy from all enemy towers for 10 seconds",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.VAAttack, !SettingsManager.VirusAttackAllLocked,
				(SettingsManager.VirusAttackLocked == false) && SettingsManager.VirusAttackAllCanUse);

			VAAttack.Tapped += store_item_tapped;
			VAAttack.ShowLock = GetLockVisibility(VAAttack.Type);
			shop_data.Add(VAAttack);



			StoreItem NBAttack = new StoreItem(
				sprite_sheet.SourceRectangle("NBButton"),
				sprite_sheet.SourceRectangle("NBButtonLd"),
				"Nuclear Bomb",
				"Destroys all the projectiles on the screen",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.NBAttack, !SettingsManager.NuclearAttackLocked, SettingsManager.NuclearAttackCanUse);

			NBAttack.Tapped += store_item_tapped;
			NBAttack.ShowLock = GetLockVisibility(NBAttack.Type);
			shop_data.Add(NBAttack);


			StoreItem NBAttack1 = new StoreItem(
				sprite_sheet.SourceRectangle("NB1Button"),
				sprite_sheet.SourceRectangle("NB1ButtonLd"),
				"Neutron Bomb",
				"Destroys all the projectiles and the energy of every tower",
				0,
				-1,
				StoreItemMoneyType.Coins,
				StoreItemType.NBAttack1, !SettingsManager.NeutronAttackLocked, SettingsManager.NeutronAttackCanUse);

			NBAttack1.Tapped += store_item_tapped;
			NBAttack1.ShowLock = GetLockVisibility(NBAttack1.Type);
			shop_data.Add(NBAttack1);

			// +1 charge items cost 2, 3, 4 and 4 coins. Their sixth argument is the current charge
			// counter, which UpdateShopData refreshes through UpdateQuantity.
			StoreItem AAA01 = new StoreItem(
				sprite_sheet.SourceRectangle("AAButton01"),
				sprite_sheet.SourceRectangle("AAButton01Ld"),
				"Fire Storm",
				"+1 additional time to use asteroid storm",
				2,
				SettingsManager.AsteroidAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.AAAttackTimes, !SettingsManager.AsteroidAttackAllLocked, 
				(SettingsManager.AsteroidAttackAllLocked == false)  && SettingsManager.AsteroidAttackAllCanUse);

			AAA01.Tapped += store_item_tapped;
			AAA01.ShowLock = GetLockVisibility(AAA01.Type);
			shop_data.Add(AAA01);


			StoreItem FAAttack01 = new StoreItem(
				sprite_sheet.SourceRectangle("FAButton01"),
				sprite_sheet.SourceRectangle("FAButton01Ld"),
				"Ice Storm",
				"+1 additional time to use ice storm",
				3,
				SettingsManager.FreezeAttack,
				StoreItemMoneyType.Coins, 
				StoreItemType.FAAttackTimes, !SettingsManager.FreezeAttackAllLocked, 
				(SettingsManager.FreezeAttackAllLocked == false) && SettingsManager.FreezeAttackAllCanUse);

			FAAttack01.Tapped += store_item_tapped;
			FAAttack01.ShowLock = GetLockVisibility(FAAttack01.Type);
			shop_data.Add(FAAttack01);

			StoreItem VAAttack01 = new StoreItem(
				sprite_sheet.SourceRectangle("VAButton01"),
				sprite_sheet.SourceRectangle("VAButton01Ld"),
				"Toxic Storm",
				"+1 additional time to use toxic storm",
				4,
				SettingsManager.VirusAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.VAAttackTimes, !SettingsManager.VirusAttackAllLocked, 
				(SettingsManager.VirusAttackAllLocked == false) && SettingsManager.VirusAttackAllCanUse);

			VAAttack01.Tapped += store_item_tapped;
			VAAttack01.ShowLock = GetLockVisibility(VAAttack01.Type);
			shop_data.Add(VAAttack01);

			// The neutron charge items are gated on NeutronAttackLocked and NeutronAttackCanUse;
			// the storm charge items are gated on their AllLocked flags.
			StoreItem NBAttack101 = new StoreItem(
				sprite_sheet.SourceRectangle("NB1Button01"),
				sprite_sheet.SourceRectangle("NB1Button01Ld"),
				"Neutron Bomb",
				"+1 additional time to use neutron bomb",
				4,
				SettingsManager.NeutronAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.NBAttack1Times, !SettingsManager.NeutronAttackLocked, 
				(SettingsManager.NeutronAttackLocked == false)  && SettingsManager.NeutronAttackCanUse);

			NBAttack101.Tapped += store_item_tapped;
			NBAttack101.ShowLock = GetLockVisibility(NBAttack101.Type);
			shop_data.Add(NBAttack101);


			// +5 charge items cost 6, 10, 15 and 15 coins. For example, AAA05 at 6 coins adds 5 to
			// SettingsManager.AsteroidAttack.
			StoreItem AAA05 = new StoreItem(
				sprite_sheet.SourceRectangle("AAButton05"),
				sprite_sheet.SourceRectangle("AAButton05Ld"),
				"Fire Storm",
				"+5 additional times to use asteroid storm",
				6,
				SettingsManager.AsteroidAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.AAAttackTimes5, !SettingsManager.AsteroidAttackAllLocked,
				(SettingsManager.AsteroidAttackAllLocked == false)  && SettingsManager.AsteroidAttackAllCanUse);

			AAA05.Tapped += store_item_tapped;
			AAA05.ShowLock = GetLockVisibility(AAA05.Type);
			shop_data.Add(AAA05);


			StoreItem FAAttack05 = new StoreItem(
				sprite_sheet.SourceRectangle("FAButton05"),
				sprite_sheet.SourceRectangle("FAButton05Ld"),
				"Ice Storm",
				"+5 additional times to use ice storm",
				10,
				SettingsManager.FreezeAttack,
				StoreItemMoneyType.Coins, 
				StoreItemType.FAAttackTimes5, !SettingsManager.FreezeAttackAllLocked, 
				(SettingsManager.FreezeAttackAllLocked == false)&&  SettingsManager.FreezeAttackAllCanUse);

			FAAttack05.Tapped += store_item_tapped;
			FAAttack05.ShowLock = GetLockVisibility(FAAttack05.Type);
			shop_data.Add(FAAttack05);

			StoreItem VAAttack05 = new StoreItem(
				sprite_sheet.SourceRectangle("VAButton05"),
				sprite_sheet.SourceRectangle("VAButton05Ld"),
				"Toxic Storm",
				"+5 additional times to use toxic storm",
				15,
				SettingsManager.VirusAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.VAAttackTimes5, !SettingsManager.VirusAttackAllLocked, 
				(SettingsManager.VirusAttackAllLocked == false)  && SettingsManager.VirusAttackAllCanUse);

			VAAttack05.Tapped += store_item_tapped;
			VAAttack05.ShowLock = GetLockVisibility(VAAttack05.Type);
			shop_data.Add(VAAttack05);

			StoreItem NBAttack105 = new StoreItem(
				sprite_sheet.SourceRectangle("NB1Button05"),
				sprite_sheet.SourceRectangle("NB1Button05Ld"),
				"Neutron Bomb",
				"+5 additional time to use neutron bomb",
				15,
				SettingsManager.NeutronAttack,
				StoreItemMoneyType.Coins,
				StoreItemType.NBAttack1Times5, !SettingsManager.NeutronAttackLocked, 
				(SettingsManager.NeutronAttackLocked == false)  && SettingsManager.NeutronAttackCanUse);

			NBAttack105.Tapped += store_item_tapped;
			NBAttack105.ShowLock = GetLockVisibility(NBAttack105.Type);
			shop_data.Add(NBAttack105);


			// The promo-code button is hooked to SubmitePromoCode_Tapped, set fully transparent
			// and centred on bkg_middle, 10 px below its top. Example: bkg_middle.X = 100, Width =
			// 500 and a 200-wide sprite give X = 100 + (500 - 200) / 2 = 250. This relies on
			// Activate computing bkg_middle before calling LoadStoreItems.
			Rectangle pc_normal = sprite_sheet.SourceRectangle("Promo-code");
			Rectangle pc_pressed = sprite_sheet.SourceRectangle("Promo-code-pressed");
			ImageButton PromoCodeButton = new ImageButton(ScreenManager,
				"",
				pc_pressed,
				pc_normal);
			PromoCodeButton.Tapped += SubmitePromoCode_Tapped;
			PromoCodeButton.FillColor = Color.White;
			PromoCodeButton.Alpha = 0;
			PromoCodeButton.Position = new Vector2(bkg_middle.X + (bkg_middle.Width - pc_normal.Width) / 2, bkg_middle.Y + 10);


		}

		/// <summary>
		/// Returns the ShowLock code for an item type: 0 means usable and unlocked, 2 means usable
		/// but still locked (buyable), 1 means not usable yet. Storm items report 1 while their
		/// single-target attack is locked, even if they are otherwise usable. Example:
		/// AsteroidAttackAllCanUse true, AsteroidAttackLocked false and AsteroidAttackAllLocked
		/// true give 2 for AAAttack.
		/// </summary>
		int GetLockVisibility(StoreItemType type)
		{
			int GetLockVisibility = 0;

			switch (type)
			{
				case StoreItemType.AOAttack:
					if (SettingsManager.AsteroidAttackCanUse)
						if (SettingsManager.AsteroidAttackLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.FOAttack:
					if (SettingsManager.FreezeAttackCanUse)
						if (SettingsManager.FreezeAttackLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.VOAttack:
					if (SettingsManager.VirusAttackCanUse)
						if (SettingsManager.VirusAttackLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.AAAttack:
					if (SettingsManager.AsteroidAttackAllCanUse)
						if (SettingsManager.AsteroidAttackLocked)
							GetLockVisibility = 1;
						else if (SettingsManager.AsteroidAttackAllLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.FAAttack:
					if (SettingsManager.FreezeAttackAllCanUse)
						if (SettingsManager.FreezeAttackLocked)
							GetLockVisibility = 1;
						else if (SettingsManager.FreezeAttackAllLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.VAAttack:
					if (SettingsManager.VirusAttackAllCanUse)
						if (SettingsManager.VirusAttackLocked)
							GetLockVisibility = 1;
						else if (SettingsManager.VirusAttackAllLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.NBAttack:
					if (SettingsManager.NuclearAttackCanUse)
						if (SettingsManager.NuclearAttackLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				case StoreItemType.NBAttack1:
					if (SettingsManager.NeutronAttackCanUse)
						if (SettingsManager.NeutronAttackLocked)
							GetLockVisibility = 2;
						else
							GetLockVisibility = 0;
					else
						GetLockVisibility = 1;
					break;
				// Charge items report 1 until the attack they add charges to is unlocked, and 0
				// after that.
				case StoreItemType.AAAttackTimes:
					if (SettingsManager.AsteroidAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.FAAttackTimes:
					if (SettingsManager.FreezeAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.VAAttackTimes:
					if (SettingsManager.VirusAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.NBAttack1Times:
					if (SettingsManager.NeutronAttackLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.AAAttackTimes5:
					if (SettingsManager.AsteroidAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.FAAttackTimes5:
					if (SettingsManager.FreezeAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.VAAttackTimes5:
					if (SettingsManager.VirusAttackAllLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				case StoreItemType.NBAttack1Times5:
					if (SettingsManager.NeutronAttackLocked)
						GetLockVisibility = 1;
					else
						GetLockVisibility = 0;
					break;
				// Real-money items never show a lock.
				case StoreItemType.Coins1:
					GetLockVisibility = 0;
					break;
				case StoreItemType.Coins2:
					GetLockVisibility = 0;
					break;
				case StoreItemType.Coins3:
					GetLockVisibility = 0;
					break;
				case StoreItemType.Level:
					GetLockVisibility = 0;
					break;
				case StoreItemType.Ads:
					GetLockVisibility = 0;
					break;
				// Any type not listed, such as GFAttack or PowerPack, falls through with the
				// initial 0.
				default:
					break;
			}
			return GetLockVisibility;
		}

		/// <summary>
		/// Short sound cues for the purchase outcomes. PurchaseSucceed runs at the start of every
		/// UpdateShopData call.
		/// </summary>
		public void PurchaseFail()
		{
			MusicManager.PlaySoundEffect("ShopPurchaseFailed");
		}

		void PurchaseSucceed()
		{
			MusicManager.PlaySoundEffect("ShopPurchaseOK");
		}

		void PurchaseInfo()
		{
			MusicManager.PlaySoundEffect("ShopPurchaseInfo");
		}

		/// <summary>
		/// Marks the level pack as bought, unlocks the full-game entry and refreshes the list,
		/// which also plays the success sound. It needs LoadStoreItems to have run first so that
		/// full_game is set.
		/// </summary>
		public void UnlockAds()
		{
			SettingsManager.BuyLevelPack();

			full_game.Unlock();

			UpdateShopData();
		}

		/// <summary>
		/// Adds purchased gems to the coin balance. The refresh plays the success sound; the header
		/// reads the balance on every Draw.
		/// </summary>
		public void AddGems(int disks_num)
		{
			SettingsManager.Coins += disks_num;

			UpdateShopData();
		}

		/// <summary>
		/// Handles every item tap. First come the gates: the item must be usable, and its unlocked
		/// state must agree with UseWhenUnlocked, otherwise the info sound plays. Real-money types
		/// then open the purchase screen; coin types check the balance, change SettingsManager and
		/// refresh the list. Example: with 10 coins, AAA05 (price 6) adds 5 charges and leaves 4
		/// coins; a second tap fails because 4 &lt; 6 and plays the fail sound.
		/// </summary>
		void store_item_tapped(object sender, EventArgs e)
		{
			if (!((StoreItem)sender).CanUse)
			{
				MusicManager.PlaySoundEffect("ShopPurchaseInfo");
				return;
			}
			// Unlocked items go on only if they are meant to be used while unlocked (charge packs,
			// gems). Locked items go on only if they are not (one-time unlocks), so an already
			// bought unlock just plays the info sound.
			if (((StoreItem)sender).UnLocked)
			{
				if (!((StoreItem)sender).UseWhenUnlocked)
				{
					MusicManager.PlaySoundEffect("ShopPurchaseInfo");
					return;
				}
			}
			else
			{
				if (((StoreItem)sender).UseWhenUnlocked)
				{
					MusicManager.PlaySoundEffect("ShopPurchaseInfo");
					return;
				}
			}



			// Real-money path. Nothing is bought here; the purchase screen is given this screen
			// and the item, and the index 0 to 3 selects the product. Execution then falls through
			// to the coin switch below, where these types hit the default case.
			if (((StoreItem)sender).MoneyType == StoreItemMoneyType.Money && ((StoreItem)sender).CanUse)
			{
				// With no connection a short Android toast is shown instead of the purchase
				// screen, and the handler returns.
				if (!Utils.CheckInternet())
				{
					Toast.MakeText(Game.Activity, "Connection problem, please check your internet connection.", ToastLength.Short).Show();
					return;
				}
				switch (((StoreItem)sender).Type)
				{
					case StoreItemType.Level:
						ScreenManager.AddScreen(new PurchaseScreenOUYA(0, this, (StoreItem)sender), ControllingPlayer);
						break;
					case StoreItemType.Coins1:
						ScreenManager.AddScreen(new PurchaseScreenOUYA(1, this, (StoreItem)sender), ControllingPlayer);
						break;
					case StoreItemType.Coins2:
						ScreenManager.AddScreen(new PurchaseScreenOUYA(2, this, (StoreItem)sender), ControllingPlayer);
						break;
					case StoreItemType.Coins3:
						ScreenManager.AddScreen(new PurchaseScreenOUYA(3, this, (StoreItem)sender), ControllingPlayer);
						break;
					default:
						break;
				}

			}

			// Coin path. Each case requires Coins >= Price and a Coins money type, and
			// PurchaseFail plays when either test fails. The balance is cast to int before
			// subtracting.
			switch (((StoreItem)sender).Type)
			{
				case StoreItemType.AOAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.AsteroidAttackLocked = false;
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;

				case StoreItemType.FOAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.FreezeAttackLocked = false;
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.VOAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.VirusAttackLocked = false;
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.GFAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.GFAttackLocked = false;
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.BHAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.BHAttackLocked = false;
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				// Storm unlocks also require the single-target attack to be unlocked. They set
				// both the AllLocked and AllCanUse flags. The refresh runs before the coins are
				// taken, but the header reads the balance again on the next Draw.
				case StoreItemType.AAAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins && !SettingsManager.AsteroidAttackLocked)
					{
						SettingsManager.AsteroidAttackAllLocked = false;
						SettingsManager.AsteroidAttackAllCanUse = true;
						((StoreItem)sender).Unlock();
						
						UpdateShopData();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.FAAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins && !SettingsManager.FreezeAttackLocked)
					{
						SettingsManager.FreezeAttackAllLocked = false;
						SettingsManager.FreezeAttackAllCanUse = true;
						((StoreItem)sender).Unlock();
						
						UpdateShopData();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.VAAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins && !SettingsManager.VirusAttackLocked)
					{
						SettingsManager.VirusAttackAllLocked = false;
						SettingsManager.VirusAttackAllCanUse = true;
						((StoreItem)sender).Unlock();
						
						UpdateShopData();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
					}
					else
						PurchaseFail();
					break;
				// Bomb unlocks set both Locked false and CanUse true, so UpdateShopData can then
				// release the matching charge items.
				case StoreItemType.NBAttack:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.NuclearAttackLocked = false;
						SettingsManager.NuclearAttackCanUse = true;
						((StoreItem)sender).Unlock();
						
						UpdateShopData();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.NBAttack1:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.NeutronAttackLocked = false;
						SettingsManager.NeutronAttackCanUse = true;
						((StoreItem)sender).Unlock();
						
						UpdateShopData();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
					}
					else
						PurchaseFail();
					break;
				// Clears BTAttackLocked and unlocks the item once the balance test passes.
				case StoreItemType.BTButton:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						SettingsManager.BTAttackLocked = false;
						((StoreItem)sender).Unlock();
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.VWeapon:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						
						SettingsManager.VirusWeaponLocked = false;
						((StoreItem)sender).Unlock();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.FWeapon:
					if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
					{
						
						SettingsManager.FreezeWeaponLocked = false;
						((StoreItem)sender).Unlock();
						SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						UpdateShopData();
					}
					else
						PurchaseFail();
					break;
				// Charge purchases first require the parent attack to be unlocked, then the
				// balance, and PurchaseFail covers either failure. Each one adds 1 (or 5 in the
				// Times5 cases) to the SettingsManager counter.
				case StoreItemType.AAAttackTimes:
					if (!SettingsManager.AsteroidAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.AsteroidAttack += 1;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.FAAttackTimes:
					if (!SettingsManager.FreezeAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.FreezeAttack += 1;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.VAAttackTimes:
					if (!SettingsManager.VirusAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.VirusAttack += 1;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.NBAttack1Times:
					if (!SettingsManager.NeutronAttackLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.NeutronAttack += 1;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.AAAttackTimes5:
					if (!SettingsManager.AsteroidAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.AsteroidAttack += 5;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.FAAttackTimes5:
					if (!SettingsManager.FreezeAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.FreezeAttack += 5;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.VAAttackTimes5:
					if (!SettingsManager.VirusAttackAllLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.VirusAttack += 5;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;

						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				case StoreItemType.NBAttack1Times5:
					if (!SettingsManager.NeutronAttackLocked)
					{
						if (SettingsManager.Coins >= ((StoreItem)sender).Price && ((StoreItem)sender).MoneyType == StoreItemMoneyType.Coins)
						{
							SettingsManager.NeutronAttack += 5;
							UpdateShopData();
							SettingsManager.Coins -= (int)((StoreItem)sender).Price;
						}
						else
							PurchaseFail();
					}
					else
						PurchaseFail();
					break;
				// These types are accepted but do nothing.
				case StoreItemType.NBAttackTimes:
					break;
				case StoreItemType.NBAttackTimes5:
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// Resyncs every item with SettingsManager after any change, and plays the success sound
		/// first so every caller gets it. Each item goes through three passes, then its ShowLock is
		/// recomputed. The first pass unlocks charge items and the power pack once their parent
		/// flags allow it. The second moves storm items into the buyable state. The third copies
		/// the live charge counters into the displayed quantities.
		/// </summary>
		public void UpdateShopData()
		{
			PurchaseSucceed();


			foreach (var item in shop_data)
			{
				switch (item.Type)
				{
					case StoreItemType.AOAttack:
						break;
					case StoreItemType.FOAttack:
						break;
					case StoreItemType.VOAttack:
						break;
					case StoreItemType.GFAttack:
						break;
					case StoreItemType.BHAttack:
						break;
					case StoreItemType.AAAttack:
						break;
					case StoreItemType.FAAttack:
						break;
					case StoreItemType.VAAttack:
						break;
					case StoreItemType.Transform:
						break;
					case StoreItemType.PowerPack:
						// The power pack unlocks once it is still locked and all the storm and
						// neutron flags listed here allow it.
						if (!item.UnLocked && !SettingsManager.VirusAttackAllLocked
							&& !SettingsManager.FreezeAttackAllLocked
							&& !SettingsManager.AsteroidAttackAllLocked
							&& !SettingsManager.NeutronAttackLocked
							&& SettingsManager.FreezeAttackAllCanUse
							&& SettingsManager.AsteroidAttackAllCanUse
							&& SettingsManager.NeutronAttackCanUse)
						{
							item.Unlock();
						}
						break;
					case StoreItemType.Level:
						break;
					case StoreItemType.Coins1:
						break;
					case StoreItemType.Coins2:
						break;
					case StoreItemType.Coins3:
						break;
					case StoreItemType.BTButton:
						break;
					case StoreItemType.VWeapon:
						break;
					case StoreItemType.FWeapon:
						break;
					case StoreItemType.Ads:
						break;
					case StoreItemType.NBAttack:
						break;
					case StoreItemType.NBAttack1:
						break;
					case StoreItemType.AOAttackTimes:
						break;
					case StoreItemType.FOAttackTimes:
						break;
					case StoreItemType.VOAttackTimes:
						break;
					case StoreItemType.GFAttackTimes:
						break;
					case StoreItemType.BHAttackTimes:
						break;
					case StoreItemType.AAAttackTimes:
						// Charge items are unlocked only while still locked, so calling Unlock
						// again on an unlocked item never happens here.
						if (!item.UnLocked)
							if (!SettingsManager.AsteroidAttackAllLocked && SettingsManager.AsteroidAttackAllCanUse)
								item.Unlock();
						break;
					case StoreItemType.FAAttackTimes:
						
						if (!item.UnLocked)
							if (!SettingsManager.FreezeAttackAllLocked && SettingsManager.FreezeAttackAllCanUse)
								item.Unlock();
						break;
					case StoreItemType.VAAttackTimes:
						if (!item.UnLocked)
							if (!SettingsManager.VirusAttackAllLocked && SettingsManager.VirusAttackAllCanUse)
							item.Unlock();
						break;
					case StoreItemType.AAAttackTimes5:
						if (!item.UnLocked)
							if (!SettingsManager.AsteroidAttackAllLocked && SettingsManager.AsteroidAttackAllCanUse)
								item.Unlock();
						break;
					case StoreItemType.FAAttackTimes5:
						if (!item.UnLocked)
							if (!SettingsManager.FreezeAttackAllLocked && SettingsManager.FreezeAttackAllCanUse)
								item.Unlock();
						break;
					case StoreItemType.VAAttackTimes5:
						if (!item.UnLocked)
							if (!SettingsManager.VirusAttackAllLocked && SettingsManager.VirusAttackAllCanUse)
								item.Unlock();
						break;
					case StoreItemType.NBAttack1Times:
						if (!item.UnLocked)
							if (!SettingsManager.NeutronAttackLocked && SettingsManager.NeutronAttackCanUse)
								item.Unlock();
						break;
					case StoreItemType.NBAttack1Times5:
						if (!item.UnLocked)
							if (!SettingsManager.NeutronAttackLocked && SettingsManager.NeutronAttackCanUse)
								item.Unlock();
						break;
					case StoreItemType.NBAttackTimes:
						break;
					case StoreItemType.NBAttackTimes5:
						break;
					default:
						break;
				}

				// A storm item whose single-target attack has just been bought becomes buyable
				// through UnlockToBuy, not fully unlocked.
				switch (item.Type)
				{
					case StoreItemType.AAAttack:
						if (!item.UnLocked)
							if (!SettingsManager.AsteroidAttackLocked && SettingsManager.AsteroidAttackAllCanUse)
								item.UnlockToBuy();
						break;
					case StoreItemType.FAAttack:
						if (!item.UnLocked)
							if (!SettingsManager.FreezeAttackLocked && SettingsManager.FreezeAttackAllCanUse)
								item.UnlockToBuy();
						break;
					case StoreItemType.VAAttack:
						if (!item.UnLocked)
							if (!SettingsManager.VirusAttackLocked && SettingsManager.VirusAttackAllCanUse)
								item.UnlockToBuy();
						break;
					default:
						break;
				}

				// The +1 and +5 items for one attack both show the same shared counter.
				switch (item.Type)
				{
					case StoreItemType.NBAttack1Times:
						item.UpdateQuantity(SettingsManager.NeutronAttack);
						break;
					case StoreItemType.NBAttack1Times5:
						item.UpdateQuantity(SettingsManager.NeutronAttack);
						break;
					case StoreItemType.AAAttackTimes:
						item.UpdateQuantity(SettingsManager.AsteroidAttack);
						break;
					case StoreItemType.AAAttackTimes5:
						item.UpdateQuantity(SettingsManager.AsteroidAttack);
						break;
					case StoreItemType.FAAttackTimes:
						item.UpdateQuantity(SettingsManager.FreezeAttack);
						break;
					case StoreItemType.FAAttackTimes5:
						item.UpdateQuantity(SettingsManager.FreezeAttack);
						break;
					case StoreItemType.VAAttackTimes:
						item.UpdateQuantity(SettingsManager.VirusAttack);
						break;
					case StoreItemType.VAAttackTimes5:
						item.UpdateQuantity(SettingsManager.VirusAttack);
						break;
					default:
						break;
				}

				// Done last, so the lock code reflects the flags and unlocks changed above.
				item.ShowLock = GetLockVisibility(item.Type);
			}
		}

		/// <summary>
		/// Runs its setup only for a fresh instance. It loads the sprite rectangles, derives both
		/// frame grids from the screen size, sizes the list view, builds the items and then
		/// configures scrolling and the base menu. The order matters: ViewRect and bkg_middle must
		/// exist before LoadStoreItems, and shop_data must exist before ComputeSize and ButtonsNum.
		/// </summary>
		public override void Activate(bool instancePreserved)
		{
			if (!instancePreserved)
			{
				// The content manager is created only when none exists yet, then handed with the
				// sprite sheet to StoreItem's shared content loading.
				if (content == null)
				{
					content = new ContentManager(ScreenManager.Game.Services, "Content");
				}
				StoreItem.LoadContent(content, ScreenManager.MenuTexure);

				spriteBatch = ScreenManager.SpriteBatch;
				begin = DateTime.Now;
				end = DateTime.Now;

                font = ScreenManager.MenuFont;

                pixel = ScreenManager.MenuTexure.SourceRectangle("pixel");

                background = ScreenManager.MenuTexure.SourceRectangle("background_middle");
                background_left = ScreenManager.MenuTexure.SourceRectangle("background_left");
                background_left_top = ScreenManager.MenuTexure.SourceRectangle("background_left_top");
                background_left_bottom = ScreenManager.MenuTexure.SourceRectangle("background_left_bottom");
                background_right = ScreenManager.MenuTexure.SourceRectangle("background_right");
                background_right_top = ScreenManager.MenuTexure.SourceRectangle("background_right_top");
                background_right_bottom = ScreenManager.MenuTexure.SourceRectangle("background_right_bottom");
                background_top = ScreenManager.MenuTexure.SourceRectangle("background_top");
                background_bottom = ScreenManager.MenuTexure.SourceRectangle("background_bottom");

                Coins = ScreenManager.MenuTexure.SourceRectangle("Coins");
                title = ScreenManager.MenuTexure.SourceRectangle("Armory");
                scroll_bar = ScreenManager.MenuTexure.SourceRectangle("ScrollBar");
                scroll_bar_b = ScreenManager.MenuTexure.SourceRectangle("ScrollBarB");
                scroll_bar_t = ScreenManager.MenuTexure.SourceRectangle("ScrollBarT");
                scroll_bar_bkg = ScreenManager.MenuTexure.SourceRectangle("ScrollBarBkg");

                background_m = ScreenManager.MenuTexure.SourceRectangle("background_middle_m");
                background_t = ScreenManager.MenuTexure.SourceRectangle("background_middle_t");
                background_b = ScreenManager.MenuTexure.SourceRectangle("background_middle_b");

                background1 = ScreenManager.MenuTexure.SourceRectangle("background_middle1");
                background_left1 = ScreenManager.MenuTexure.SourceRectangle("background_left1");
                background_left_top1 = ScreenManager.MenuTexure.SourceRectangle("background_left_top1");
                background_left_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_left_bottom1");
                background_right1 = ScreenManager.MenuTexure.SourceRectangle("background_right1");
                background_right_top1 = ScreenManager.MenuTexure.SourceRectangle("background_right_top1");
                background_right_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_right_bottom1");
                background_top1 = ScreenManager.MenuTexure.SourceRectangle("background_top1");
                background_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_bottom1");

                background_m1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_m1");
                background_t1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_t1");
                background_b1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_b1");

                background_fill = ScreenManager.MenuTexure.SourceRectangle("background_fill");

				// Every layout rectangle below is computed from this size; nothing recomputes them
				// later.
				CurrScreenSize = SettingsManager.ScreenSize;
				FullScreen = new Rectangle(0, 0, (int)CurrScreenSize.X, (int)CurrScreenSize.Y);

				// The inner panel is centred horizontally and fills the height between the top and
				// bottom frame pieces. Example: 1920x1080 screen, 800-wide background, 60-high top
				// and bottom pieces give X = 560, Y = 60, W = 800, H = 960.
				bkg_middle = new Rectangle((FullScreen.Width - background.Width) / 2, background_top.Height, background.Width, FullScreen.Height - background_bottom.Height - background_top.Height);
				bkg_middle_t = new Rectangle(bkg_middle.X, bkg_middle.Y, background_t.Width, background_t.Height);
				bkg_middle_b = new Rectangle(bkg_middle.X, bkg_middle.Y + bkg_middle.Height - background_b.Height, background_b.Width, background_b.Height);

				// The 3x3 grid around bkg_middle. In the example the left column is 0..560, the
				// right column starts at 560 + 800 = 1360 and is 560 wide, and the bottom row
				// starts at 60 + 960 = 1020 and is 60 high.
				bkg_left_top = new Rectangle(0, 0, bkg_middle.X, bkg_middle.Y);
				bkg_left = new Rectangle(0, bkg_middle.Y, bkg_middle.X, bkg_middle.Height);
				bkg_left_bottom = new Rectangle(0, bkg_left_top.Height + bkg_left.Height, bkg_middle.X, FullScreen.Height - bkg_left_top.Height - bkg_left.Height);
				
				bkg_top = new Rectangle(bkg_left.Width, 0, bkg_middle.Width, bkg_middle.Y);
				bkg_bottom = new Rectangle(bkg_left.Width, bkg_top.Height + bkg_middle.Height, bkg_middle.Width, FullScreen.Height - bkg_top.Height - bkg_middle.Height);
				
				bkg_right_top = new Rectangle(bkg_left.Width + bkg_top.Width, 0, FullScreen.Width - bkg_left.Width - bkg_top.Width, bkg_middle.Y);
				bkg_right = new Rectangle(bkg_left.Width + bkg_top.Width, bkg_middle.Y, FullScreen.Width - bkg_left.Width - bkg_top.Width, bkg_middle.Height);
				bkg_right_bottom = new Rectangle(bkg_left_top.Width + bkg_top.Width, bkg_right_top.Height + bkg_right.Height, FullScreen.Width - bkg_left_top.Width - bkg_top.Width, FullScreen.Height - bkg_right.Height - bkg_right_top.Height);


				// The same construction for the outer frame, using the sprites ending in 1.
				bkg_middle1 = new Rectangle((FullScreen.Width - background1.Width) / 2, background_top1.Height, background1.Width, FullScreen.Height - background_bottom1.Height - background_top1.Height);
				bkg_middle_t1 = new Rectangle(bkg_middle1.X, bkg_middle1.Y, background_t1.Width, background_t1.Height);
				bkg_middle_b1 = new Rectangle(bkg_middle1.X, bkg_middle1.Y + bkg_middle1.Height - background_b1.Height, background_b1.Width, background_b1.Height);
					
				// Fill strips for the parts of the outer middle column above its top cap and below
				// its bottom cap, reaching to y = 0 and to the screen bottom.
				bkg_middle_fill1 = new Rectangle(bkg_middle_t1.X, 0, bkg_middle_t1.Width,bkg_middle_t1.Y);
				bkg_middle_fill2 = new Rectangle(bkg_middle_b1.X, bkg_middle_b1.Y + bkg_middle_b1.Height, bkg_middle_b1.Width, FullScreen.Height - bkg_middle_b1.Y - bkg_middle_b1.Height);

				bkg_left_top1 = new Rectangle(0, 0, bkg_middle1.X, bkg_middle1.Y);
				bkg_left1 = new Rectangle(0, bkg_middle1.Y, bkg_middle1.X, bkg_middle1.Height);
				bkg_left_bottom1 = new Rectangle(0, bkg_left_top1.Height + bkg_left1.Height, bkg_middle1.X, FullScreen.Height - bkg_left_top1.Height - bkg_left1.Height);

				bkg_top1 = new Rectangle(bkg_left1.Width, 0, bkg_middle1.Width, bkg_middle1.Y);
				bkg_bottom1 = new Rectangle(bkg_left1.Width, bkg_top1.Height + bkg_middle1.Height, bkg_middle1.Width, FullScreen.Height - bkg_top1.Height -  bkg_middle1.Height);

				bkg_right_top1 = new Rectangle(bkg_left1.Width + bkg_top1.Width, 0, FullScreen.Width - bkg_left1.Width - bkg_top1.Width, bkg_middle1.Y);
				bkg_right1 = new Rectangle(bkg_left1.Width + bkg_top1.Width, bkg_middle1.Y, FullScreen.Width -  bkg_left1.Width - bkg_top1.Width , bkg_middle1.Height);
				bkg_right_bottom1 = new Rectangle(bkg_left_top1.Width + bkg_top1.Width, bkg_right_top1.Height + bkg_right1.Height, FullScreen.Width - bkg_left_top1.Width - bkg_top1.Width, FullScreen.Height -  bkg_right1.Height -  bkg_right_top1.Height);


				// The list view sits 7 px inside the panel on each side (width minus 14) and
				// starts 57 px below the panel top. Its height is the panel minus both cap
				// heights.
				ViewRect = new Rectangle(bkg_middle.X + 7, 92 - y + bkg_middle.Y, bkg_middle.Width - 14, bkg_middle.Height - bkg_middle_t.Height - bkg_middle_b.Height);
				// Assigned before LoadStoreItems runs, so the value is in place while the items
				// are constructed.
				StoreItem.Width = ViewRect.Width;
				LoadStoreItems();


				// X matches ViewRect.X. The Y set here is overwritten in Draw.
				position = new Vector2(bkg_middle.X + 7	, 160 - y + bkg_middle.Y);
				position1 = new Vector2(80 - x + bkg_middle.X, 160 - y + bkg_middle.Y);
				position_text = new Vector2(320 - x + bkg_middle.X, 235 - y + bkg_middle.Y);
				// The canvas starts 6 px left of and 5 px above the panel origin (40 - 46 and 30 -
				// 35). Its size is fixed width 420 by the summed expected item heights; Draw
				// refreshes that size every frame.
				Vector2 size = ComputeSize();
				Rectangle canvas_rect = scrollTracker.CanvasRect;
				canvas_rect.X = 40 - x + bkg_middle.X;
				canvas_rect.Y = 30 - y + bkg_middle.Y;
				canvas_rect.Width = (int)size.X;
				canvas_rect.Height = (int)size.Y;
				scrollTracker.CanvasRect = canvas_rect;
				scrollTracker.ViewRect = ViewRect;
				scrollTracker.UpadateScrollBar();

				StoreItem.Viewport = ViewRect;

				SelectText = "select / buy";
										
				// The base menu is activated only after the items exist. ButtonsNum then makes its
				// ActiveButton range match shop_data.
				base.Activate(instancePreserved);
				ButtonsNum = shop_data.Count;
				
				end1 = DateTime.Now;

                // Two bands to the left and right of the list, each inset by bo. They start 27 +
                // bo from the top and are CurrScreenSize.Y - 54 - 2*bo high, which leaves 27 px top and
                // bottom.
                empty_space_rects.Add(new Rectangle(bo, 27 + bo, ViewRect.X - bo * 2, (int)CurrScreenSize.Y - 54 - bo * 2));
                // Right band example: screen width 1920, ViewRect.X 567, Width 786 and bo 10 give
                // X = 1363 and width 1920 - 567 - 786 - 20 = 547.
                empty_space_rects.Add(new Rectangle(ViewRect.X + ViewRect.Width + bo, 27 + bo, (int)CurrScreenSize.X - ViewRect.X - ViewRect.Width - bo * 2, (int)CurrScreenSize.Y - 54 - bo * 2));

			}

		}


        public void FillData(List<Main.Managers.PlayerData> pd)
        {

        }
		/// <summary>
		/// Leaves the screen through the cancel path.
		/// </summary>
		void playButton_Tapped(object sender, EventArgs e)
		{
			OnCancel();
		}
		/// <summary>
		/// Draws in layers: the inner panel fill, then the items, then the inner frame, the scroll
		/// bar, the outer frame, the title and the coin balance. Frame pieces drawn after the items
		/// cover any item parts that scroll outside the view. Colours scale with TransitionAlpha,
		/// so the screen fades with its transition.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			int cAlpha = (int)(255 * TransitionAlpha);

			Color c = new Color(cAlpha, cAlpha, cAlpha, cAlpha);
			Color cr = new Color(cAlpha, 0, 0, cAlpha);

			// Item heights can change (CurrentHeight versus ExpectedHeight), so the canvas size is
			// refreshed here every frame.
			Vector2 size = ComputeSize();
			Rectangle canvas_rect = scrollTracker.CanvasRect;
			canvas_rect.Width = (int)size.X;
			canvas_rect.Height = (int)size.Y;
			scrollTracker.CanvasRect = canvas_rect;
			spriteBatch.Begin();

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle, background_m, c);
			
			// Pending scroll from input is applied once and truncated to int (12.7 becomes 12). A
			// result within 1 px of zero snaps to 0. The unclamped origin is set to match so the
			// tracker does not move back toward its old value.
			scrollTracker.ViewOrigin.Y += (int)extra_scroll;
			if (extra_scroll != 0)
			{
				extra_scroll = 0;
				if (Math.Abs(scrollTracker.ViewOrigin.Y) < 1)
				{
					scrollTracker.ViewOrigin.Y = 0;
				}

				scrollTracker.UnclampedViewOrigin.Y = scrollTracker.ViewOrigin.Y;
			}
			// position.Y becomes ViewRect.Y minus the tracker's view rectangle Y, so the list
			// shifts opposite to that rectangle's movement.
			position.Y = -scrollTracker.ViewRect.Y + ViewRect.Y;
			float traceY = 0;
			// Each item is placed below the running total of the previous items' current heights.
			// With heights 100 and 140, the third item is drawn at traceY = 240.
			for (int i = 0; i < shop_data.Count; ++i)
			{
				if (i > 0)
					traceY += shop_data[i - 1].CurrentHeight;
				bool showReal = false;
				if (i == ActiveButton)
					showReal = true;
				// Item alpha is TransitionAlpha to the fifth power (0.5 gives 0.03125), so items
				// fade in later than the frame. Only the ActiveButton item is drawn with showReal
				// set.
				shop_data[i].Draw(spriteBatch, position + new Vector2(0f, traceY), (float)Math.Pow(TransitionAlpha, 5), showReal);
			}

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_t, background_t, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_b, background_b, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left, background_left, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_top, background_left_top, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_bottom, background_left_bottom, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_top, background_top, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_bottom, background_bottom, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right, background_right, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_top, background_right_top, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_bottom, background_right_bottom, c);

			// Clips the scroll bar to the view. Example: ViewRect.Y 100, height 500, bar Y -20,
			// bar height 120 gives scroll_bar_posy 80. It is moved to 100 and the height cut by 20
			// to 100. A bar running past the bottom keeps its position and only loses height.
			int scroll_bar_posy = ViewRect.Y + scrollTracker.ScrollBar.Y;
			int added_height = 0;
			if (scroll_bar_posy < ViewRect.Y)
			{
				added_height = ViewRect.Y - scroll_bar_posy;
				scroll_bar_posy = ViewRect.Y;
			}
			else if (scroll_bar_posy + scrollTracker.ScrollBar.Height > ViewRect.Y + ViewRect.Height)
			{
				added_height = scroll_bar_posy + scrollTracker.ScrollBar.Height - (ViewRect.Y + ViewRect.Height);
			}
			int scroll_bar_height = scrollTracker.ScrollBar.Height - added_height;

			Rectangle rec1 = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, scroll_bar_posy + scroll_bar_t.Height,
				scroll_bar.Width, scroll_bar_height - scroll_bar_b.Height - scroll_bar_t.Height);

			// The caps use the smaller of their natural height and the clipped bar height, so a
			// very short bar never draws caps taller than itself.
			Rectangle rec1_top = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, scroll_bar_posy,
				scroll_bar.Width, Math.Min(scroll_bar_height, scroll_bar_t.Height));

			Rectangle rec1_bot = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, scroll_bar_posy + scroll_bar_height - scroll_bar_b.Height,
				scroll_bar.Width, Math.Min(scroll_bar_height, scroll_bar_b.Height));


			// The track spans the full view height in a fixed translucent grey that does not fade
			// with the transition.
			Rectangle rec2 = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, ViewRect.Y, scroll_bar.Width, ViewRect.Height);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rec2, scroll_bar_bkg, new Color(64, 64, 64, 64));
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rec1, scroll_bar, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rec1_top, scroll_bar_t, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rec1_bot, scroll_bar_b, c);


			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_fill1, background_fill, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_fill2, background_fill, c);


			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle1, background_m1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_t1, background_t1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_b1, background_b1, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left1, background_left1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_top1, background_left_top1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_bottom1, background_left_bottom1, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_top1, background_top1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_bottom1, background_bottom1, c);

			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right1, background_right1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_top1, background_right_top1, c);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_bottom1, background_right_bottom1, c);

			// The title sits 17 px in from the panel's left edge and is centred vertically in a 42
			// px band that starts 7 px below the panel top.
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(bkg_middle.X + 7 + 10, bkg_middle.Y + 7 + (42 - title.Height) / 2), title, c);

			// The balance text is right-aligned 22 px in from the panel's right edge. Example:
			// right edge 1360 and a 40 px wide string give X = 1298. The coin icon goes 6 px
			// further left.
			Color tc = new Color(79, 244, 255, 255) * TransitionAlpha;
			Vector2 cpos = new Vector2(bkg_middle.X + bkg_middle.Width - 7 - 15 - font.MeasureString(SettingsManager.Coins.ToString()).X,
                bkg_middle.Y + 7 + (42 - font.MeasureString(SettingsManager.Coins.ToString()).Y) / 2);                
			spriteBatch.DrawString(font, SettingsManager.Coins.ToString(), cpos + new Vector2(0f, 0f), tc);
			spriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(cpos.X - 6 - Coins.Width,
				bkg_middle.Y + 7 + (42 - Coins.Height) / 2),
				Coins, c);


			spriteBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// The scroll tracker is advanced before the base update. The base always receives false
		/// for coveredByOtherScreen, whatever value came in.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			scrollTracker.Update(gameTime);
			
			base.Update(gameTime, otherScreenHasFocus, false);
		}

		/// <summary>
		/// Width is fixed at 420. Height is the sum of the expected item heights, and an empty list
		/// gives 0.
		/// </summary>
		Vector2 ComputeSize()
		{
			float size = 0;
			foreach (var item in shop_data)
			{
				size += item.ExpectedHeight();
			}
			return new Vector2(420, size);
		}

		/// <summary>
		/// Input passes through touch, tap gestures and then the mouse. Any item that takes the
		/// input clears continueInput, which then blocks scrolling and menu navigation for that
		/// frame. Back exits the screen, but the rest of the input still runs in the same frame.
		/// </summary>
		public override void HandleInput(GameTime gameTime,  GameStateManagement.InputState input)
		{
			PlayerIndex player;
			if (input.IsNewButtonPress(Buttons.Back, null, out player))
			{
				ExitScreen();
			}


			bool continueInput = true;
			// A touch press or move goes to the first item that accepts it. A release clears every
			// item's pressed state and stops checking the remaining touches.
			foreach (TouchLocation tl in input.TouchState)
			{
				if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
				{
					foreach (var item in shop_data)
					{
						if (item.HandlePress(tl.Position))
						{
							continueInput = false;
							break;
						}
					}
				}
				else if (tl.State == TouchLocationState.Released)
				{
					foreach (var item in shop_data)
					{
						item.IsPressed = false;
					}
					break;

				}

			}
			foreach (var item in input.Gestures)
			{
				// HandleTap returns 0 when the item ignores the tap. Any positive result consumes
				// it, and 1 also asks for a scroll that brings the item into view. All other items
				// lose IsItemPressed, so only one stays selected.
				if (item.GestureType == GestureType.Tap)
				{
					foreach (var p in shop_data)
					{
						int r = p.HandleTap(item.Position);
						if (r > 0)
						{                                                    
							if (r == 1)
							{
								extra_scroll = p.ComputeExtraYScroll();
							}
							continueInput = false;
							foreach (var p1 in shop_data)
							{
								if (!object.ReferenceEquals(p1, p))
									p1.IsItemPressed = false;
							}
							break;
						}
					}

				}

			}
			MouseState curMs = Mouse.GetState();
			curRect.X = curMs.X;
			curRect.Y = curMs.Y;
			if (continueInput)
			{
				// A click is the left button going from pressed last frame to released now, and it
				// goes through the same HandleTap logic as touch taps. Unlike the touch loop, a
				// held button offers the press to every item without stopping at the first.
				if (curMs.LeftButton == ButtonState.Released && lastMouseStare.LeftButton == ButtonState.Pressed)
				{
					foreach (var p in shop_data)
					{
						int r = p.HandleTap(curRect);
						if (r > 0)
						{
							if (r == 1)
							{
								extra_scroll = p.ComputeExtraYScroll();
							}
							continueInput = false;
							foreach (var p1 in shop_data)
							{
								if (!object.ReferenceEquals(p1, p))
									p1.IsItemPressed = false;
							}
							break;
						}
					}
				}
				else if (curMs.LeftButton == ButtonState.Pressed)
				{
					foreach (var p in shop_data)
					{
						if (p.HandlePress(curRect))
						{
							continueInput = false;
						}
					}
				}
				else if (curMs.LeftButton == ButtonState.Released)
				{
					foreach (var item in shop_data)
					{
						item.IsPressed = false;
					}
				}
				// Stored only on this path, so a frame consumed by touch keeps the older mouse
				// state.
				lastMouseStare = curMs;
			}

			
			if (continueInput)
			{
				// Scrolling and the base menu's gamepad/keyboard navigation run only when no item
				// took the input. If navigation changed ActiveButton, the list scrolls to that
				// item, and all press highlights are then cleared.
				scrollTracker.HandleInput(input);

				base.HandleInput(gameTime, input);
                if (ActiveButton != ActiveButtonOld)
                {
                    extra_scroll = shop_data[ActiveButton].ComputeExtraYScroll();
                }
                foreach (var item in shop_data)
                {
                    item.IsPressed = false;
                }
                ActiveButtonOld = ActiveButton;
			}
		}

        /// <summary>
        /// Exits the screen before handing on to the base cancel handling.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();            

            base.OnCancel();
        }

        protected override void OnGamepadYButton()
        {
            ScreenManager.AddScreen(new PromoCodeInput(), ControllingPlayer);
        }
        /// <summary>
        /// Gamepad select taps the highlighted item with the point (-1, -1) in place of a pointer
        /// position, and handles the result exactly like a touch tap. ActiveButton must index an
        /// existing item.
        /// </summary>
        protected override void OnGamepadSelect()
        {
            int r = shop_data[ActiveButton].HandleTap(new Vector2(-1));
            if (r > 0)
            {
                if (r == 1)
                {
                    extra_scroll = shop_data[ActiveButton].ComputeExtraYScroll();
                }
                foreach (var p1 in shop_data)
                {
                    if (!object.ReferenceEquals(p1, shop_data[ActiveButton]))
                        p1.IsItemPressed = false;
                }
            }
        }


	}
}
