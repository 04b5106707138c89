/*
 * Pause overlay shown over gameplay: it saves the game when created, builds a nine-entry menu, and
 * draws a play-statistics panel and credits beside it. Each menu handler either pushes a
 * sub-screen (saved systems, respawn, missions, challenges, physics, objectives, controls,
 * options) or resumes play through BackToGame. HandleInput moves a single highlight index with
 * wrap-around and sets hackPressed every call. Update then advances a hold timer from that flag
 * and flips the static hackOn, which is passed on as an unlock override to the respawn, missions,
 * physics and options screens. Looping pause music is fetched in LoadContent, started or restarted
 * by Update, paused and resumed with window activation, and stopped in BackToGame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Power;


namespace Solar2
{
	/// <summary>
	/// Marked as a popup in the constructor; the paused gameplay (Epsilon) is resumed only through
	/// EndPause in BackToGame.
	/// </summary>
	public class PauseMenuScreen : MenuScreen
	{
		/// <summary>
		/// Filled by BuildMenu, which clears it first so a rebuild does not duplicate entries;
		/// highlightedItem indexes into it and must stay within 0..Count-1.
		/// </summary>
		List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
		int highlightedItem = 0;

		Epsilon epsilon;
		/// <summary>
		/// creditsTextBoxes and creditsNameTextBoxes are filled in pairs by AddCreditsText, so
		/// DrawMenu can index both lists with the same i.
		/// </summary>
		List<TextBox> creditsTextBoxes = new List<TextBox>(10);
		List<TextBox> creditsNameTextBoxes = new List<TextBox>(10);

		// Center Menu Contents
		List<TextBox> statsTextBoxes = new List<TextBox>(10);
		/// <summary>
		/// Filled in step with statsTextBoxes by AddStatsText, one value box per title box, so both
		/// lists always have the same Count.
		/// </summary>
		List<TextBox> statsValueTextBoxes = new List<TextBox>(10);
		TextBox statsTitle;
		TextBox versionText;
		/// <summary>
		/// physicsOn and darkOn are built once in LoadContent and drawn only when DrawMenu finds
		/// non-default physics or dark matter.
		/// </summary>
		TextBox physicsOn;
		TextBox darkOn;

		/// <summary>
		/// May be null if the sound pool returns no instance; BackToGame sets it to null so Update
		/// and the activation handlers stop touching it.
		/// </summary>
		public SoundEffectInstance pauseMusic = null;

		bool wasFixedTimeStep = false;
		/// <summary>
		/// Snapshot of Main.IsFullVersion taken in BuildMenu; Update rebuilds the menu whenever the
		/// live value no longer matches it.
		/// </summary>
		bool isFullVersionOnMenuBuild = false;

		/// <summary>
		/// Being static, the flag is shared by every PauseMenuScreen, so once DrawMenu clears it no
		/// later pause screen draws the black frame.
		/// </summary>
		static bool firstCooldown = true; //Cooldown only preventing on the first pause. thereafter no cooldown.
		/// <summary>
		/// Decremented by dt in Update and clamped to -1 once negative; DrawMenu only checks
		/// whether it is still positive.
		/// </summary>
		float cooldown = 0.1f; //No double pausing.

		public PauseMenuScreen(Epsilon epsilon)
		{
			this.epsilon = epsilon;
			IsPopup = true;
			// The game is saved as soon as the pause screen is created, before any menu choice is
			// made.
			epsilon.SaveGame (true);
		}

		public override void LoadContent()
		{
			base.LoadContent();

			// Both handlers are removed in UnloadContent; leaving them attached would keep this
			// screen reachable from Main and keep pausing and resuming its music.
			Main.Activated += MainActivated;
			Main.Deactivated += MainDeactivated;


			// GetInstance may give null, which is checked here and at every later use; the
			// instance is not played here, Update starts it because a new instance reports
			// Stopped.
			pauseMusic = Main.GlobalAudio.GetCueWrapper ("music_pause").SoundPool.GetInstance(true);
			if (pauseMusic != null) pauseMusic.IsLooped = true;
			// Create our menu entries.

			versionText = new TextBox (menuFont);
			versionText.Text = "v1.25 ANDROID DEMO";
			versionText.Position = new Vector2(240, 196);
			versionText.ScaleVector = GetSize(FontSize.Small);
			versionText.SetOutline (1, MenuScreen.OutlineColor);

			BuildMenu ();

			// Center Menu Creation
			Vector2 statsPosition = new Vector2 (560, 350);

			// Title
			statsTitle = new TextBox (menuFont);
			statsTitle.Text = Strung.Get("pause_stats");
			statsTitle.ScaleVector = GetSize(FontSize.Medium);
			statsTitle.Position = statsPosition - new Vector2 (10, 30);
			statsTitle.TextAlign = Align.Left;
			statsTitle.Width = 500;
            statsTitle.SetOutline(1, MenuScreen.OutlineColor);


			// Stats
            TimeSpan timeSpan = TimeSpan.FromSeconds(StatsData.GetInteger("s_time"));
            // Hours are floored from TotalHours so they can exceed 23, while Minutes is the 0..59
            // remainder; for example 5430 seconds gives TotalHours 1.508, so 1 hour and 30
            // minutes.
            string playTime = string.Format(Strung.Get("pause_statstime"), (int)Math.Floor(timeSpan.TotalHours), timeSpan.Minutes);
            AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_time")) + ":", playTime, statsPosition);

			AddStatsText (menuFont, Strung.Get (StatsData.GetName ("s_travelDistance")) + ":", StatsData.GetInteger ("s_travelDistance").ToString (), statsPosition);

			// Circle Stats
			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_asteroidsDestroyed")) + ":", StatsData.GetInteger("s_asteroidsDestroyed").ToString(), statsPosition);
			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_planetsDestroyed")) + ":", StatsData.GetInteger("s_planetsDestroyed").ToString(), statsPosition);
			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_starsDestroyed")) + ":", StatsData.GetInteger("s_starsDestroyed").ToString(), statsPosition);

			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_shipsDestroyedByYourLife")) + ":", StatsData.GetInteger("s_shipsDestroyedByYourLife").ToString(), statsPosition);

			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_mostAsteroidsAroundPlanet")) + ":", StatsData.GetInteger("s_mostAsteroidsAroundPlanet").ToString(), statsPosition);

			AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_largestMultiStarSystem")) + ":", StatsData.GetInteger("s_largestMultiStarSystem").ToString(), statsPosition);
			// A stored value of zero or less shows "none"; otherwise 125 seconds gives
			// TotalMinutes 2.08, floored to 2, and Seconds 5.
			if (StatsData.GetInteger("s_fastestSpeedCycle") > 0) {
                TimeSpan fastestSpeed = TimeSpan.FromSeconds(StatsData.GetInteger("s_fastestSpeedCycle"));
                AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_fastestSpeedCycle")) + ":", string.Format(Strung.Get("missions_timepopup_under"), (int)Math.Floor(fastestSpeed.TotalMinutes), fastestSpeed.Seconds), statsPosition);
			} else {
				AddStatsText (menuFont, Strung.Get(StatsData.GetName("s_fastestSpeedCycle")) + ":", "none", statsPosition);
			}

			Vector2 creditsPosition = new Vector2 (620, 140);
			AddCreditsText (menuFont, Strung.Get("pause_credits1"), "Casey Lane (Kestrel)", creditsPosition);
			AddCreditsText (menuFont, Strung.Get("pause_credits2"), "Robin Hale (Finch)", creditsPosition);

			physicsOn = new TextBox (menuFont);
			physicsOn.Text = Strung.Get ("pause_godon");
			physicsOn.Position = new Vector2 (560, 270);
			physicsOn.TextColor = MenuScreen.MenuSelected;
			physicsOn.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            physicsOn.Width = 600;
            physicsOn.TextAlign = Align.Center;
            physicsOn.SetOutline(1, MenuScreen.OutlineColor);

			darkOn = new TextBox (menuFont);
			darkOn.Text = Strung.Get ("pause_darkon");
			darkOn.Position = new Vector2 (560, 290);
			darkOn.TextColor = MenuScreen.MenuSelected;
			darkOn.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            darkOn.TextAlign = Align.Center;
            darkOn.Width = 600;
            darkOn.SetOutline(1, MenuScreen.OutlineColor);
		}

		void BuildMenu ()
		{
			menuItems.Clear ();
			Main.PlanetAchievementInit ();
			isFullVersionOnMenuBuild = Main.IsFullVersion;

			//Give indexes to the items so a space can be added after the indexed item.
			Dictionary<int, float> dict = new Dictionary<int, float> ();

			//RESUME
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ReturnToGameSelected, menuFont, Strung.Get("pause_return")));
			dict.Add(menuItems.Count, 12);
			//SYSTEM SLOTS
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, SystemSlotsSelected, menuFont, Strung.Get("pause_savedsystems")));
			//BASIC RESPAWN
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, RespawnSelected, menuFont, Strung.Get("pause_basicrespawn")));
			dict.Add(menuItems.Count, 12);
			//MISSIONS
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, MissionsSelected, menuFont, Strung.Get("pause_missions")));
			//CHALLENGES
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ChallengesSelected, menuFont, Strung.Get("pause_challenge")));
			dict.Add(menuItems.Count, 12);
			//PHYSICS
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, PhysicsSelected, menuFont, Strung.Get("pause_physics")));
			//OBJECTIVES
			string objectives = Strung.Get("pause_objectives");
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ObjectivesSelected, menuFont, objectives));
			//CONTROLS
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ControlsSelected, menuFont, Strung.Get("pause_controls")));
			//OPTIONS
			menuItems.Add(new StandardMenuItem(Main.GlobalAudio, OptionsSelected, menuFont, Strung.Get("pause_options")));
			// Lays the items out from (120, 250) using the gap dictionary built above.
			this.InitializeStandardMenu (new Vector2 (120, 250), menuItems, dict);

			// Rebuilds also land here, so a rebuild from Update moves the highlight back to the
			// top item.
			highlightedItem = 0;
			// Select top button
			menuItems[highlightedItem].SetHighlighted(true);
		}

		void AddStatsText (SpriteFont font, string title, string value, Vector2 statsPosition)
		{
            Color highlightColor = new Color(255, 255, 102);
            // The row offset comes from the count before this row is added, so the third row
            // (Count 2) sits at statsPosition + (0, 44), which is (560, 394).
            Vector2 position = statsPosition + new Vector2 (0, 22 * statsTextBoxes.Count);
			TextBox statsText = new TextBox (font);
			statsText.Text = title;
			statsText.Position = position;
            statsText.TextColor = highlightColor;
			statsText.ScaleVector = GetSize(FontSize.Medium);
			statsText.Width = 600;
			statsText.TextAlign = Align.Left;

			TextBox statsValue = new TextBox (font);
			statsValue.Text = value;
			// Title and value share one position and a 600-wide box; left and right alignment put
			// them at the two ends of the same row.
			statsValue.Position = position;
            statsValue.TextColor = Color.White;
			statsValue.ScaleVector = GetSize(FontSize.Medium);
			statsValue.Width = 600;
			statsValue.TextAlign = Align.Right;

            statsText.SetOutline(1, MenuScreen.OutlineColor);
            statsValue.SetOutline(1, MenuScreen.OutlineColor);

            statsTextBoxes.Add (statsText);
			statsValueTextBoxes.Add (statsValue);
		}

		void AddCreditsText (SpriteFont font, string title, string name, Vector2 creditsPosition)
		{
            Color highlightColor = new Color(255, 255, 102);
            // Each credit entry is 60 units below the previous one, with its name offset by (30,
            // 25); the second entry's title lands at (620, 200) and its name at (650, 225).
            Vector2 position = creditsPosition + new Vector2 (0, 60 * creditsTextBoxes.Count);
			TextBox creditsText = new TextBox (font);
			creditsText.Text = title;
			creditsText.Position = position;
            creditsText.TextColor = highlightColor;
			creditsText.ScaleVector = GetSize(FontSize.Medium);
			creditsText.Width = 500;
			creditsText.TextAlign = Align.Left;

			TextBox creditsNameText = new TextBox (font);
			creditsNameText.Text = name;
			creditsNameText.Position = position + new Vector2 (30, 25);
            creditsNameText.TextColor = Color.White;
			creditsNameText.ScaleVector = GetSize(FontSize.Medium);
			creditsNameText.Width = 500;
			creditsNameText.TextAlign = Align.Left;

            creditsText.SetOutline(1, MenuScreen.OutlineColor);
            creditsNameText.SetOutline(1, MenuScreen.OutlineColor);

            creditsTextBoxes.Add (creditsText);
			creditsNameTextBoxes.Add (creditsNameText);
		}

		public override void UnloadContent ()
		{
			Main.Activated -= MainActivated;
			Main.Deactivated -= MainDeactivated;
		}

		void MainActivated (object sender, System.EventArgs e)
		{
			if (pauseMusic != null && pauseMusic.State == SoundState.Paused) {
				pauseMusic.Play ();
			}
		}

		void MainDeactivated (object sender, System.EventArgs e)
		{
			if (pauseMusic != null && pauseMusic.State == SoundState.Playing) {
				pauseMusic.Pause ();
			}
		}

        public static bool hackOn = false;
        bool hackPressed = false;
        Timer holdDownTimer = new Timer(4, 1);

		public override void HandleInput(InputState input)
		{
            base.HandleInput(input);

            // Cleared on every call, so a hold counts only while G, gamepad Y, or a press on the
            // icon keeps going; Update resets the hold timer whenever this is false.
            hackPressed = false;

            PlayerIndex playerIndexRef;

            hackPressed = input.CurrentKeyboardState.IsKeyDown(Keys.G) || input.IsButtonDown(Buttons.Y, null, out playerIndexRef);
            // Back opens the exit confirmation, and all other menu input is skipped for this call.
            if (input.IsNewKeyPress(Keys.Back))
            {
                ExitSelected();
            }
            else
            {
                if (input.IsLeftMouseDown() || input.IsTapDown())
                {
                    SpriteSheetRuntime.Anim anim = menuSheet.GetAnim(60);
                    Rectangle textureRec = anim.GetRectangle();
                    // Transforms the icon's menu-space draw position (90, 132) with the same menu
                    // matrix DrawMenu uses, and applies the same 0.36 scale, so the hit box lines
                    // up with the drawn icon.
                    Vector2 pos = Vector2.Transform(new Vector2(90, 132), (Main as Main).GetMenuMatrix(this));
                    Rectangle iconRec = new Rectangle((int)pos.X, (int)pos.Y, (int)(textureRec.Width * PowerMain.ScaleFactor * .36f), (int)(textureRec.Height * PowerMain.ScaleFactor * .36f));

                    if (input.IsLeftMouseDown())
                    {
                        if (iconRec.Contains((int)input.MousePosition().X, (int)input.MousePosition().Y))
                        {
                            hackPressed = true;
                        }
                    }
                    else if (input.IsTapDown())
                    {
                        if (iconRec.Contains((int)input.TapPosition().X, (int)input.TapPosition().Y))
                        {
                            hackPressed = true;
                        }
                    }
                }

                // Change HighLight on menu items with arrows
                if (input.IsMenuDown(ControllingPlayer))
                {
                    int newHilight = highlightedItem;
                    ++newHilight;
                    // Wraps at the end: with nine items, index 8 + 1 = 9 is not below 9, so the
                    // highlight goes to 0.
                    if (!(newHilight < menuItems.Count)) newHilight = 0;
                    UpdateHighlightedItem(newHilight);
                }
                else if (input.IsMenuUp(ControllingPlayer))
                {
                    int newHilight = highlightedItem;
                    --newHilight;
                    // Wraps at the top: 0 - 1 = -1, so the highlight goes to the last item, index
                    // 8 with nine items.
                    if (newHilight < 0) newHilight = menuItems.Count - 1;
                    UpdateHighlightedItem(newHilight);
                }
                else if (input.IsMenuSelect(ControllingPlayer, out playerIndexRef))
                {
                    menuItems[highlightedItem].Selected();
                }
                else if (input.IsMenuCancel(ControllingPlayer, out playerIndexRef))
                {
                    BackToGame();
                }
            }
		}

		public override void MouseInput (Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
		{
			base.MouseInput (mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);

			// Mouse Over Highlight
			for(int i = 0; i < menuItems.Count; i++) {
				// Hover alone moves the highlight; MouseClicked is then called on every item with
				// the click-up flag, not only on the hovered one.
				if (menuItems[i].MouseOver (mousePosition))
					UpdateHighlightedItem (i);
				menuItems [i].MouseClicked (mousePosition, mouseClickedUp);
			}
		}

		/// <summary>
		/// Keeps exactly one item highlighted by clearing the old index before setting the new one;
		/// asking for the current index returns early and changes nothing.
		/// </summary>
		void UpdateHighlightedItem (int newHighlightedItem)
		{
			if (newHighlightedItem == highlightedItem)
				return;

			// Turn off Old highlight
			menuItems [highlightedItem].SetHighlighted (false);

			highlightedItem = newHighlightedItem;

			// Update Highlighted menuItem to selected
			menuItems [highlightedItem].SetHighlighted (true);
		}
		 
		void ReturnToGameSelected()
		{
			BackToGame();
		}

		void MissionsSelected ()
		{
			// hackOn unlocks anything only in the full version; the same combined flag is passed
			// to RespawnScreen and PhysicsOptionsScreen.
			Main.AddScreen(new MissionsScreen(epsilon, this, hackOn && Main.IsFullVersion), ControllingPlayer);
		}

		void ChallengesSelected ()
		{
			Main.AddScreen(new ChallengesAllScreen(epsilon, this), ControllingPlayer);
		}

		void ObjectivesSelected ()
		{
			Main.AddScreen(new ObjectivesScreen(), ControllingPlayer);
		}

		void RespawnSelected ()
		{
			// During the endgame, respawning is refused with a one-button message box;
			// SystemSlotsSelected shows the same message.
			if (epsilon.world.God.isEndgame) {
				MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("pause_cannotrespawn"), null, Strung.Get ("menu_back"));
				Main.AddScreen(messageBox, ControllingPlayer);
			} else {
				Main.AddScreen (new RespawnScreen (epsilon, this, hackOn && Main.IsFullVersion), ControllingPlayer);
			}
		}

        void SystemSlotsSelected ()
        {
            // Demo builds get a not-available message, and only the full version reaches the
            // endgame check and the slot screen.
            if (!Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get ("menu_notdemo"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                if (epsilon.world.God.isEndgame)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get ("pause_cannotrespawn"), null, Strung.Get ("menu_back"));
                    Main.AddScreen(messageBox, ControllingPlayer);
                }
                else
                {
                    Main.AddScreen(new SystemSlotScreen(epsilon, this), ControllingPlayer);
                }
            }
        }

        //No Longer Used
        void FullVersionSelected ()
        {
            PowerMain.OpenLink ("http://www.velrotec.example/solar"); 
        }

        void PhysicsSelected ()
        {
            if (!Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("menu_notdemo"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("challenges_triedtosetphysicspopup"), null, Strung.Get ("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                // The last three arguments are overrideUnlockAll, cheatGodMode and fullGodMode;
                // cheatGodMode is true whenever fullGodMode is, and also when god mode was
                // unlocked with cheats, and all three are false outside the full version.
                Main.AddScreen (new PhysicsOptionsScreen (epsilon, this, hackOn && Main.IsFullVersion, ( (Main.CurrentSaveGame.godModeUnlockedWithCheats || Main.CurrentSaveGame.godModeUnlocked || hackOn ) && Main.IsFullVersion), ( (Main.CurrentSaveGame.godModeUnlocked || hackOn ) && Main.IsFullVersion)), ControllingPlayer);
            }
        }
  
        void ControlsSelected ()
        {
            Main.AddScreen(new ControlsScreen(), ControllingPlayer);
        }

        void OptionsSelected ()
        {
            // Uses the same two god-mode flags as PhysicsSelected, but without the unlock-all
            // override.
            Main.AddScreen(new GameSettingsScreen(epsilon, this, ((Main.CurrentSaveGame.godModeUnlockedWithCheats || Main.CurrentSaveGame.godModeUnlocked || hackOn) && Main.IsFullVersion), ((Main.CurrentSaveGame.godModeUnlocked || hackOn) && Main.IsFullVersion)), ControllingPlayer);
        }

        void ExitSelected ()
		{
			Main.PlanetAchievementInit ();
            bool trial = false;
			if (trial) {
				MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("pause_exittrial"), Strung.Get ("pause_exitnosave"), Strung.Get("menu_back"));
				messageBox.Accepted += delegate { Main.Exit(); };
				Main.AddScreen(messageBox, ControllingPlayer);

			} else {
				MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("pause_areyousure"), Strung.Get ("pause_saveandexit"), Strung.Get("menu_back"));
				// Accepting saves again right before Main.Exit, so changes made while paused are
				// written out.
				messageBox.Accepted += delegate { epsilon.SaveGame (true); Main.Exit(); };
				Main.AddScreen(messageBox, ControllingPlayer);
			}
		}

		void SaveProgressSelected ()
		{
			Main.PlanetAchievementInit ();
            bool trial = false;
			if (trial) {
				MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("pause_savetrial"), null, Strung.Get ("menu_back"));
				Main.AddScreen(messageBox, ControllingPlayer);
			} else {
				epsilon.SaveGame (true);
				MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("pause_saveprogress"), null, Strung.Get ("menu_back"));
				Main.AddScreen(messageBox, ControllingPlayer);
			}
		}

		/// <summary>
		/// Public, so a caller can open the challenges list on top of this pause screen and get the
		/// created screen back to act on it.
		/// </summary>
		public ChallengesAllScreen ChallengesSelectedForChallenge ()
		{
			ChallengesAllScreen cas = new ChallengesAllScreen (epsilon, this);
		 	Main.AddScreen(cas, ControllingPlayer);
			return cas;
		}
		 
		public void BackToGame()
		{
            // The music is stopped and dropped before the screen exits, so neither Update nor
            // MainActivated can restart it afterwards.
            if (pauseMusic != null)
            {
                Main.GlobalAudio.StopInstance(pauseMusic);
                pauseMusic = null;
            }
			epsilon.SaveGame (true);
            Main.GlobalAudio.PlayBasicCue("menu_back");
            // Order: exit this screen, then EndPause resumes the game, then GC.Collect forces a
            // full collection as play resumes.
            ExitScreen ();
			epsilon.EndPause ();
			GC.Collect ();
		}

		
		public override void Update(GameTime gameTime,
									bool otherScreenHasFocus,
									   bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// While a sub-screen has focus or covers this one, nothing below runs: menu item
			// updates, the cooldown, music restart and volume, and the god-mode hold timer all
			// freeze.
			if (otherScreenHasFocus || coveredByOtherScreen)
				return;

			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

			for (int i = 0; i < menuItems.Count; i++) {
				menuItems [i].Update(dt);
			}
			Main.PlanetAchievementInit ();
			// Compares after PlanetAchievementInit, as BuildMenu does before taking its snapshot.
			if (isFullVersionOnMenuBuild != Main.IsFullVersion)
				BuildMenu ();

			cooldown -= dt;
			// Clamping keeps the value from falling without bound while the screen stays open.
			if (cooldown < 0)
				cooldown = -1;

			if (pauseMusic != null)
			{
				if (pauseMusic.State == SoundState.Stopped)
				{
					// Restarts the instance whenever it reports Stopped, including the first
					// frame, with the priority of the music_pause sound pool.
					Main.GlobalAudio.PlayInstance(pauseMusic, Main.GlobalAudio.GetCueWrapper("music_pause").SoundPool.Priority, true);
				}
				// Volume is read from config every frame, so changes made in the options screen
				// apply on return.
				pauseMusic.Volume = Main.Config.GetFloat("MusicVolume=");
			}

			//Update GodMode unlock timer.
			if (Main.IsFullVersion) {
				// hackPressed comes from HandleInput; the timer advances only during an unbroken
				// hold, and each completion flips hackOn and restarts the count, so an ongoing
				// hold keeps toggling it.
				if (hackPressed) {
					holdDownTimer.Update(dt);
					if (holdDownTimer.Completed) {
						hackOn = !hackOn;
						holdDownTimer.Reset ();
					}
				}
				else
				{
					holdDownTimer.Reset ();
				}
			}
		}

		public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
		{
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (this.Main as Main).GetMenuMatrix(this));
            Color color = (Color.White) * localAlpha;

            // The icon turns green while hackOn is set; it is the same icon HandleInput hit-tests
            // at (90, 132) with scale 0.36.
            color = (hackOn ? Color.Green : Color.White) * localAlpha;
            SpriteSheetRuntime.Anim anim = menuSheet.GetAnim(60);
            spriteBatch.Draw(menuSheet.Texture, new Vector2(90, 132), anim.GetRectangle(), color, 0, Vector2.Zero, .36f, SpriteEffects.None, 1);


			// Draw credit text
			for(int i = 0; i < creditsTextBoxes.Count; i++)
			{
				creditsTextBoxes[i].Draw(spriteBatch, localAlpha);
				creditsNameTextBoxes[i].Draw(spriteBatch, localAlpha);
			}

			// Draw Main Menu Text
			statsTitle.Draw(spriteBatch, localAlpha);
			for(int i = 0; i < statsTextBoxes.Count; i++)
			{
				statsTextBoxes[i].Draw(spriteBatch, localAlpha);
				statsValueTextBoxes[i].Draw(spriteBatch, localAlpha);
			}


			// Menu items are drawn with TransitionAlpha, while the text boxes use localAlpha.
			for (int i = 0; i < menuItems.Count; i++) {
				menuItems [i].Draw(spriteBatch, menuSheet, TransitionAlpha);
			}

			versionText.Draw (spriteBatch, localAlpha);
            
			// The status labels appear only while the player is dark matter or the physics differ
			// from the defaults.
			if (epsilon.world.Player.isDarkMatter ()) {
				darkOn.Draw (spriteBatch, localAlpha);
			}
			if (!GameStats.IsDefaultGod ()) {
				physicsOn.Draw (spriteBatch, localAlpha);
			}
            
            spriteBatch.End();

			// Cooldown after exit game.
			if (cooldown > 0 && firstCooldown) {
                Main.DrawScreenTexture(Color.Black, 1f);
                firstCooldown = false;
			}
            
		}
	}
}
