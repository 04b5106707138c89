/*
 * Drives and draws the panel on the left side of the screen. The panel follows one monitored body:
 * the player's controlled body or a direct moon of it. It shows that body's title, its eased mass,
 * its progress toward the next stage, its shield, its life stats and its dark-matter count, and it
 * marks the body in the world with a targeter sprite. Each frame Update settles the monitor
 * through DefaultMonitor, IsLegitMonitor and SetLegitMonitor, feeds the bars and advances every
 * ease. Draw then renders in camera space and in panel space built by TransformMatrix. The static
 * SetViewport sets the position and scale that every instance shares.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using Strings = Power.Strung;

namespace Solar2 {
	public class LeftInterface : IDrawableObject {
		private World world;

		// global drawing position on screen
		public static Vector2 InterfacePosition = new Vector2(100, 100);
		/// <summary>
		/// Written by SetViewport and read by TransformMatrix and BoxHitArea, so the hit area
		/// always matches the drawn panel.
		/// </summary>
		public static float InterfaceScale = 1f;

		// Texts
		private TextBox systemTitleText;
		private TextBox massText;
		private TextBox massNumberText;
		private TextBox progressText; // planet | life

		// bars
		private TextBox shieldText;
		private TextBox evolutionText;
		private TextBox XPText;
		private TextBox killsText;
		private TextBox killsNumberText;
		
		private TextBox totalPlanetsText;
		private TextBox totalPlanetsNumberText;
		private TextBox specialAsteroidCountText;

		/// <summary>
		/// Body whose stats are shown. It is null when the player controls nothing, or when a
		/// MultiStar has no Star among its moons.
		/// </summary>
		private Body monitor = null;
		/// <summary>
		/// Eased copy of the monitored mass; its Value is floored for the number display.
		/// </summary>
		private DynamicEasedFloat monitorMass = new DynamicEasedFloat(5f);
		private ProgressBar progressBar = new ProgressBar(false, Color.White);
		private ProgressBar shieldBar = new ProgressBar(false, Color.LightSkyBlue);
		private ProgressBar evolutionBar = new ProgressBar(false, Color.White);
		private ProgressBar XPBar = new ProgressBar(false, Color.White);
		/// <summary>
		/// Its Value drives both the alpha and the scale of the targeter sprite drawn at the
		/// monitored body.
		/// </summary>
		private EasedFloat targeterAlpha = new EasedFloat(4f, Ease.quintEaseIn);

		/// <summary>
		/// Unscaled panel size in panel-local units, used only for hit testing.
		/// </summary>
		public static readonly Vector2 BackgroundSize = new Vector2(280, 200);
		/// <summary>
		/// Slide and fade of the panel; Draw uses its Value as the alpha for every text and bar.
		/// </summary>
		private EasedFloat transition = new EasedFloat(0.2f, Ease.quadEaseOut);
		private bool isVisible = false;
		public bool InterfaceVisible => isVisible;
		/// <summary>
		/// Passed to the pooled special asteroids when they update; it only advances while the
		/// panel is visible.
		/// </summary>
		private ParticleCPUSystem<ParticleCPU> BodyExtraParticles;
		private PooledDepthContainer<Asteroid> specialAsteroidPool = new PooledDepthContainer<Asteroid>();
		/// <summary>
		/// One display asteroid per special type, used as the icons in DrawSpecialAsteroids.
		/// </summary>
		private Dictionary<AsteroidType, Body> specialAsteroids = new Dictionary<AsteroidType, Body>(20, AsteroidComparer.Instance);


		public LeftInterface(World world) {
			this.world = world;
			// set texts
			var smallFont = world.epsilon.Main.FontsContent["venus_10_1"];
			var scale1 = Vector2.One;
			var bigFont = world.epsilon.Main.FontsContent["venus_12"];
			var scale2 = new Vector2(0.8f, 1);
			Color withAlpha = new Color(200, 200, 200);

			systemTitleText = new TextBox(bigFont) {
				Position = new Vector2(30, 15),
			};

			massNumberText = new TextBox(bigFont) {
				Position = new Vector2(150, 67)
			};

			massText = new TextBox(smallFont) {
				Position = new Vector2(150, 50),
				Text = Strings.Get("interface_mass"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha,
			};

			// Placeholder text; Draw rebuilds it every frame as "to <next title>".
			progressText = new TextBox(smallFont) {
				Position = new Vector2(150, 93),
				Text = Strings.Get("interface_mass"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};

			shieldText = new TextBox(smallFont) {
				Position = new Vector2(150, 123),
				Text = Strings.Get("interface_shield"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};

			evolutionText = new TextBox(smallFont) {
				Position = new Vector2(20, 172),
				Text = Strings.Get("interface_evolution"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};
			
			// Shares its position with evolutionText and totalPlanetsText, because Draw shows only
			// one of the three for any body.
			XPText = new TextBox(smallFont) {
				Position = new Vector2(20, 172),
				Text = Strings.Get("interface_xp"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};
			killsText = new TextBox(smallFont) {
				Position = new Vector2(20, 192),
				Text = Strings.Get("interface_kills"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};
			killsNumberText = new TextBox(bigFont) {
				Position = new Vector2(140, 191),
				ScaleVector = scale2,
				TextColor = Color.White
			};
			totalPlanetsText = new TextBox(smallFont) {
				Position = new Vector2(20, 172),
				Text = Strings.Get("interface_planets"),
				ScaleVector = scale2 * scale1,
				TextColor = withAlpha
			};
			totalPlanetsNumberText = new TextBox(bigFont) {
				Position = new Vector2(140, 171),
				ScaleVector = scale2,
				TextColor = Color.White
			};
			specialAsteroidCountText = new TextBox(smallFont) {
				Position = Vector2.Zero,
				ScaleVector = scale2 * scale1,
				TextColor = new Color(160, 160, 160),
				TextAlign = Align.Center,
				Width = 100
			};

			// Both values start at 0, so the panel begins hidden at X = -50 (see TransformMatrix).
			transition.AbsoluteValue = 0;
			transition.Value = 0;
			targeterAlpha.AbsoluteValue = 0;
			targeterAlpha.Value = 0;

			// The pool holds exactly one asteroid per special type, so the NewAsteroid loop below
			// takes one asteroid for each type.
			Asteroid[] specialAsteroidsAux = new Asteroid[SpecialAsteroidContainer.AllSpecialAsteroids.Count];
			for (int i = 0; i < specialAsteroidsAux.Length; i++) {
				specialAsteroidsAux[i] = new Asteroid(null, world.Graphics, specialAsteroidPool);
			}
			specialAsteroidPool.FillPool(specialAsteroidsAux);

			for (int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++) {
				Asteroid tempAst = Asteroid.NewAsteroid(specialAsteroidPool, Vector2.Zero, SpecialAsteroidContainer.AllSpecialAsteroids[i]);
				tempAst.missionObject = true;
				// Dictionary.Add throws if AllSpecialAsteroids lists the same type twice under
				// AsteroidComparer.
				specialAsteroids.Add(SpecialAsteroidContainer.AllSpecialAsteroids[i], tempAst);
			}
			BodyExtraParticles = new ParticleCPUSystem<ParticleCPU>(100, false);
		}

		/// <summary>
		/// With a nonzero safe margin the offset drops to 0, because TransformMatrix already adds
		/// the safe area; otherwise the panel is inset by 20. Scale is width/1280 * 0.9 *
		/// multiplier, clamped to [0, width/1280]. For example, a width of 1920 with multiplier 1
		/// gives 1.35, while multiplier 2 gives 2.7, clamped to 1.5.
		/// </summary>
		public static void SetViewport(Rectangle viewport, float interfaceScaleMultiplier) {
			if (PowerMain.SafeLeft > 0) {
				LeftInterface.InterfacePosition.X = 0;
			} else {
				LeftInterface.InterfacePosition.X = 20;
			}
			if (PowerMain.SafeTop > 0) {
				LeftInterface.InterfacePosition.Y = 0;
			} else {
				LeftInterface.InterfacePosition.Y = 20;
			}
			LeftInterface.InterfaceScale = MathHelper.Clamp((((float)viewport.Width) / 1280f) * 0.9f * interfaceScaleMultiplier, 0, viewport.Width / 1280f);
		}

		/// <summary>
		/// Flips visibility and reverses the transition endpoints. The indicators, bounding areas,
		/// missions and save game are updated on every call, so they stay in step with isVisible.
		/// </summary>
		public void Toggle() {
			if (isVisible) {
				isVisible = false;
				transition.AbsoluteValue = 1;
				transition.Value = 0;
				targeterAlpha.AbsoluteValue = 0;
				targeterAlpha.Value = 0;
			} else {
				isVisible = true;
				transition.AbsoluteValue = 0;
				transition.Value = 1;

				// On opening, the targeter is re-armed only when the player controls a Star or
				// MultiStar with moons, where there is a selection worth marking.
				if ((world.Player.Control != null) && (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar)) && world.Player.Control.moonOrbits.Count > 0) {
					targeterAlpha.AbsoluteValue = 1;
					targeterAlpha.Value = 0;
				}
			}
			world.Indicators.Toggle();
			world.BoundingAreas.Toggle();
			world.God.Missions.InterfaceToggled();
			Main.CurrentSaveGame.interfaceVisible = isVisible;
		}

		/// <summary>
		/// While hidden, the first press only opens the panel; it does not move the selection.
		/// </summary>
		public void Cycle(bool up) { // up or down
			if (!isVisible) {
				this.Toggle();
				return;
			}
			CycleSystem(up, false);
		}

		public void CyclePlanets(bool up) {
			if (!isVisible) {
				this.Toggle();
				return;
			}
			CycleSystem(up, true);
		}

		/// <summary>
		/// Returns early when DefaultMonitor has fixed the monitor. For a Star, the cycle runs
		/// through the star itself: up goes from the star to moon 0, and from the last moon back to
		/// the star. For example, with 3 moons and moon 2 selected, up gives the star, then moon 0.
		/// For a MultiStar, the cycle wraps between the first and last moon and never lands on the
		/// control body.
		/// </summary>
		public void CycleSystem(bool up, bool onlyPlanets) {
			if (this.DefaultMonitor() == true) {
				return;
			}
			if (this.IsLegitMonitor() == false) {
				this.SetLegitMonitor();
			}
			do {
				if (monitor == world.Player.Control) {
					if (up) {
						monitor = world.Player.Control.moonOrbits[0].moon;
					} else {
						monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
					}
				} else {
					// IsLegitMonitor has just ensured the monitor orbits the control body, so its
					// orbit is in moonOrbits.
					int n = world.Player.Control.moonOrbits.IndexOf(monitor.ownOrbit);

					if (world.Player.Control.bodyType == BodyType.Star) {
						if (up) {
							if (n + 1 >= world.Player.Control.moonOrbits.Count) {
								monitor = world.Player.Control;
							} else {
								monitor = world.Player.Control.moonOrbits[n + 1].moon;
							}
						} else {
							if (n - 1 < 0) {
								monitor = world.Player.Control;
							} else {
								monitor = world.Player.Control.moonOrbits[n - 1].moon;
							}
						}
					} else {
						if (up) {
							if (n + 1 >= world.Player.Control.moonOrbits.Count) {
								monitor = world.Player.Control.moonOrbits[0].moon;
							} else {
								monitor = world.Player.Control.moonOrbits[n + 1].moon;
							}
						} else {
							if (n - 1 < 0) {
								monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
							} else {
								monitor = world.Player.Control.moonOrbits[n - 1].moon;
							}
						}
					}
				}
			} while (onlyPlanets && world.Player.Control.PlanetsInOrbit() > 0 && monitor.bodyType != BodyType.Planet);

			// The selection changed, so the targeter ease restarts.
			targeterAlpha.AbsoluteValue = 1;
			targeterAlpha.Value = 0;
		}

		/// <summary>
		/// Does nothing with no monitor or when the monitor is the player's own control body. A
		/// body without an orbit is also ignored.
		/// </summary>
		public void AbsorbSelected() {
			if (monitor == null || world.Player.isControl(monitor)) {
				return;
			}
			if (monitor.ownOrbit != null) {
				monitor.ownOrbit.parent.AbsorbSelected(monitor);
			}
		}

		/// <summary>
		/// The targeter restarts only on a real change, so repeated calls with the same body do not
		/// retrigger it. Update may still replace the body next frame if it is not legit.
		/// </summary>
		public void SetMonitor(Body body) {
			if (monitor != body) {
				targeterAlpha.AbsoluteValue = 1;
				targeterAlpha.Value = 0;
				monitor = body;
			}
		}

		public bool TappedOver(Vector2 screenMousePosition) {
			// The screen position is truncated to ints before the test against the scaled panel
			// rectangle.
			bool tapped = this.BoxHitArea().Contains((int)screenMousePosition.X, (int)screenMousePosition.Y);

			return tapped;
		}

		private Rectangle BoxHitArea() {// box hit area
			Matrix matrix = TransformMatrix(); ;
			Rectangle rect = new Rectangle(0, 0, (int)BackgroundSize.X, (int)BackgroundSize.Y);

			// Only the origin is transformed. Width and height are scaled directly because the
			// matrix has no rotation; at scale 1.35 the box is 378 x 270.
			Vector2 position = Vector2.Transform(new Vector2(rect.X, rect.Y), matrix);
			Rectangle aux = new Rectangle((int)position.X, (int)position.Y, (int)(rect.Width * InterfaceScale), (int)(rect.Height * InterfaceScale));

			return aux;
		}

		/// <summary>
		/// Order matters: the monitor is settled first, then its values are read, and only then are
		/// the eases advanced.
		/// </summary>
		public void Update(float elapsed) { // update interface around specific mass
			if (this.DefaultMonitor() == false) {
				if (world.Player.Control != null && this.IsLegitMonitor() == false) {
					this.SetLegitMonitor();
				}
			}
			if (monitor != null) {
				if (monitor.bodyType == BodyType.Planet) {
					Planet aux = monitor as Planet;
					// The evolution bar is full at an evolutionTime of 25; a value of 10 gives
					// 0.4.
					evolutionBar.UpdateProgress(aux.life.evolutionTime / 25f);
					XPBar.UpdateProgress(aux.life.xp.Experience / aux.life.xp.MaxExperience);
				}

				this.monitorMass.Value = monitor.mass;
				progressBar.UpdateProgress(this.GetMonitorProgressRatio());
				// debug bounds so it doesnt pulsate
				if (Math.Abs(monitorMass.Value - monitorMass.AbsoluteValue) < 0.1f) {
					monitorMass.AbsoluteValue = monitorMass.AbsoluteValue;
				}
				// The shield bar is fed only while the shield is active; otherwise it keeps its
				// last value.
				if (monitor.shield != null && monitor.shield.ShieldActive) {
					shieldBar.UpdateProgress(MathHelper.Clamp(monitor.shield.ShieldRatio, 0f, 1f));
				}
			}
			// The special-asteroid icons and their particles animate only while the panel is
			// visible.
			if (isVisible) {
				for (int i = 0; i < specialAsteroidPool.objects.Count; i++) {
					specialAsteroidPool.objects[i].Update(elapsed, BodyExtraParticles);
				}
				BodyExtraParticles.Update(elapsed);
			}
			monitorMass.Update(elapsed);
			progressBar.Update(elapsed);
			shieldBar.Update(elapsed);
			shieldBar.Update(elapsed);
			evolutionBar.Update(elapsed);
			XPBar.Update(elapsed);
			transition.Update(elapsed);
			targeterAlpha.Update(elapsed);
		}

		/// <summary>
		/// Returns true when the monitor is forced to the control body, or to null, so no cycling
		/// is possible. Returns false for a Star with moons and for a MultiStar, leaving the
		/// monitor for the caller to settle. Any other body type throws.
		/// </summary>
		public bool DefaultMonitor() {
			if (world.Player.Control == null) {
				monitor = null;
				return true;
			}
			switch (world.Player.Control.bodyType) {
				case BodyType.Asteroid:
				case BodyType.Planet:
				case BodyType.BlackHole:
					monitor = world.Player.Control;
					return true;

				case BodyType.Star:
					if (world.Player.Control.moonOrbits.Count == 0) {
						monitor = world.Player.Control;
						return true;
					} else {
						return false;
					}

				case BodyType.MultiStar:
					return false;
			}
			throw new Exception("Cannot be here in default monitor");
		}

		/// <summary>
		/// Valid only for the control body itself or a direct moon of it; a moon of a moon fails
		/// the parent check.
		/// </summary>
		public bool IsLegitMonitor() {
			if (monitor == null) {
				return false;
			} else if (monitor == world.Player.Control) {
				return true;
			} else if (monitor.ownOrbit == null) {
				return false;
			} else if (monitor.ownOrbit.parent != world.Player.Control) {
				return false;
			} else return true;
		}

		/// <summary>
		/// A MultiStar gets the first Star among its moons, or null if it has none. Every other
		/// type monitors the control body.
		/// </summary>
		public void SetLegitMonitor() {
			if (world.Player.Control == null) {
				monitor = null;
				return;
			}
			if (world.Player.Control.bodyType == BodyType.MultiStar) {
				monitor = null;
				for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++) {
					if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star) {
						monitor = world.Player.Control.moonOrbits[i].moon;
						break;
					}
				}
			} else {
				monitor = world.Player.Control;
			}
		}

		/// <summary>
		/// Returns (mass - current) / (desired - current) within the band for the body type. For
		/// example, a planet of mass 50 gives (50-20)/(80-20) = 0.5, and a star of 1750 gives
		/// 250/500 = 0.5; an asteroid gives mass/20. The result is not clamped, so a star of 900
		/// gives -0.2. A MultiStar falls through with desired = mass and current = 0, which gives
		/// 1, or NaN at mass 0.
		/// </summary>
		private float GetMonitorProgressRatio() { // percentage of mass
			float desired = monitor.mass;
			float current = 0;
			switch (monitor.bodyType) {
				case BodyType.Asteroid:
					desired = 20; current = 0;
					break;
				case BodyType.Planet:
					if (monitor.mass < 80) {
						desired = 80; current = 20;
					} else {
						desired = 180; current = 80;
					}
					break;
				case BodyType.Star:
					if (monitor.mass < 1500) {
						desired = 1500; current = 1000;
					} else if (monitor.mass >= 1500 && monitor.mass < 2000) {
						desired = 2000; current = 1500;
					} else if (monitor.mass >= 2000 && monitor.mass < 3000) {
						desired = 3000; current = 2000;
					} else {
						desired = 4000; current = 3000;
					}
					break;
				case BodyType.BlackHole:
					desired = 1000000; current = 100000;
					break;
			}
			float deltaMass = monitor.mass - current;
			float progress = deltaMass / (desired - current);

			return progress;
		}

		private Matrix TransformMatrix() { // world matrix for interface
			float slideDistance = 50f;

			// The safe-area offset is added to InterfacePosition, which is why SetViewport zeroes
			// that position when a safe margin exists.
			Vector2 interfaceSafeArea = new Vector2(PowerMain.SafeArea.Left, PowerMain.SafeArea.Top);
			interfaceSafeArea = interfaceSafeArea + InterfacePosition;
			
			// Slides the panel in from the left. transition.Value runs from 0 to 1; with slideDistance
			// = 50, X = (safeX + 50) * t - 50. For example, with safeX = 20, X is -50 when hidden (t = 0)
			// and 20 when shown (t = 1). Y stays fixed.
			return Matrix.Identity * Matrix.CreateScale(InterfaceScale, InterfaceScale, 0) * Matrix.CreateTranslation(new Vector3((interfaceSafeArea.X + slideDistance) * transition.Value - slideDistance, interfaceSafeArea.Y, 0));
		}

		/// <summary>
		/// Skipped while paused or during BigCrunch. The targeter is drawn in camera space; the
		/// text and bars, the icon and the dark-matter count are then drawn in panel space, each in
		/// its own Begin/End.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) {
			if ((world.epsilon.isPaused) || (world.God.GameStage == GameStage.BigCrunch)) {
				return;
			}
			if (monitor != null) {
				spriteBatch.Begin(transformMatrix: world.Camera.GetCameraMatrix());
				{
					// world pos to world pos-- used to target when clicking
					Anim anim = spriteSheet.GetAnim(28);
					// The targeter scale is (a*0.6 + 0.4) * 0.7, which is 0.7 at a = 1 and 0.28 at
					// a = 0; it is drawn at layer depth 1.
					spriteBatch.Draw(spriteSheet.Texture, monitor.position, anim.GetRectangle(), Color.White * targeterAlpha.Value * 1f, 0, anim.GetOrigin(), (targeterAlpha.Value * 0.6f + 0.4f) * 0.7f, SpriteEffects.None, 1f);
				}
				spriteBatch.End();
			}

			Matrix interfaceMatrix = TransformMatrix();
			float alpha = transition.Value;
			
			spriteBatch.Begin(transformMatrix: interfaceMatrix);
			{
				// Texts are rebuilt only while the panel has alpha, by clearing and refilling each
				// TextBuilder.
				if (alpha > 0 && monitor != null) {
					systemTitleText.Text = GetTitleOnMass(monitor.mass, monitor.bodyType);
					progressText.TextBuilder.Remove(0, progressText.TextBuilder.Length);
					progressText.TextBuilder.Append(Strings.Get("interface_to"));
					progressText.TextBuilder.Append(" ");
					progressText.TextBuilder.Append(GetNextTitleOnMass(monitor.mass, monitor.bodyType));

					massNumberText.TextBuilder.Remove(0, massNumberText.TextBuilder.Length);
					massNumberText.TextBuilder.ConcatFormat("{0}", (int)Math.Floor(monitorMass.Value));
					
					// A planet of mass 80 or more shows the evolution bar while life.phase is 0 or
					// less, and XP plus kills after that. Smaller planets show neither.
					if (monitor.bodyType == BodyType.Planet) {
						if (monitor.mass >= 80) {
							Planet planet = monitor as Planet;
							if (planet.life.phase <= 0) {
								evolutionText.Draw(spriteBatch, alpha);
								evolutionBar.Draw(spriteBatch, spriteSheet, new Vector2(140, 178), 1f, alpha); // pos = 140, 178
							} else {
								XPText.Draw(spriteBatch, alpha);
								XPBar.Draw(spriteBatch, spriteSheet, new Vector2(140, 178), 1f, alpha); // pos = 140, 178
								killsText.Draw(spriteBatch, alpha);
								killsNumberText.TextBuilder.Remove(0, killsNumberText.TextBuilder.Length);
								killsNumberText.TextBuilder.ConcatFormat("{0}", planet.life.kills);
								killsNumberText.Draw(spriteBatch, alpha);
							}
						}
					} else if (monitor.bodyType == BodyType.Star) {
						totalPlanetsText.Draw(spriteBatch, alpha);

						// A star that is itself a moon shows a cap of 10 and counts its parent's
						// planets. A free star uses Create.MaxPlanetsAllowedStar for its mass.
						int maxPlanets = (monitor.ownOrbit == null) ? Create.MaxPlanetsAllowedStar(monitor.mass) : 10;
						int planetCount = (monitor.ownOrbit == null) ? monitor.PlanetsInOrbit() : monitor.ownOrbit.parent.PlanetsInOrbit();

						totalPlanetsNumberText.TextBuilder.Remove(0, totalPlanetsNumberText.TextBuilder.Length);
						totalPlanetsNumberText.TextBuilder.ConcatFormat("{0} / {1}", planetCount, maxPlanets);
						totalPlanetsNumberText.Draw(spriteBatch, alpha);
					}
					if (monitor.shield != null && monitor.shield.ShieldActive) {
						shieldText.Draw(spriteBatch, alpha);
						shieldBar.Draw(spriteBatch, spriteSheet, new Vector2(150, 142), 1f, alpha);
					}
					systemTitleText.Draw(spriteBatch, alpha);
					massText.Draw(spriteBatch, alpha);
					massNumberText.Draw(spriteBatch, alpha);
					progressText.Draw(spriteBatch, alpha);
					progressBar.Draw(spriteBatch, spriteSheet, new Vector2(150, 112), 1f, alpha);
				}
			}
			spriteBatch.End();


			// Icon
			if (monitor != null && isVisible) {
				this.DrawIcon(spriteBatch, monitor, new Vector2(75, 102), interfaceMatrix);
			}

			// Special asteroids
			if (monitor != null && isVisible) {
				Vector2 localStartPosition = new Vector2(20, 159);
				int specialCount = 0;
				if (monitor.bodyType == BodyType.Planet) {
					Planet planet = monitor as Planet;
					// Only the DarkMatter count is shown; other body types show none.
					specialCount = planet.specials.TypeCount(AsteroidType.DarkMatter);
				} else if (monitor.bodyType == BodyType.Star) {
					Star star = monitor as Star;
					specialCount = star.specials.TypeCount(AsteroidType.DarkMatter);
				}
				if (specialCount > 0) {
					spriteBatch.Begin(transformMatrix: interfaceMatrix);
					{
						// This label is a literal and does not go through Strings.
						specialAsteroidCountText.SetTextFormat("Dark: {0}", specialCount);
						specialAsteroidCountText.SetAlign(Align.Center);
						specialAsteroidCountText.Draw(spriteBatch, alpha, localStartPosition);
					}
					spriteBatch.End();
				}
			}
		}

		/// <summary>
		/// Each body type is drawn with its own scale, and stars use additive blending. A MultiStar
		/// throws, so callers must pass a single body.
		/// </summary>
		public void DrawIcon(SpriteBatch spriteBatch, Body body, Vector2 localPosition, Matrix transformMatrix) { // local position
			switch (body.bodyType) {
				case BodyType.Asteroid: {
					spriteBatch.Begin(transformMatrix: transformMatrix);
					{
						body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 1f);
					}
					spriteBatch.End();
					break;
				}
				case BodyType.Planet: {
					spriteBatch.Begin(transformMatrix: transformMatrix);
					{
						body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);
					}
					spriteBatch.End();
					break;
				}
				case BodyType.Star: {
					spriteBatch.Begin(transformMatrix: transformMatrix, blendState: BlendState.Additive);
					{
						body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);
					}
					spriteBatch.End();
					break;
				}
				case BodyType.BlackHole: {
					spriteBatch.Begin(transformMatrix: transformMatrix);
					{
						body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 5 / 8f);
					}
					spriteBatch.End();
					break;
				}

				case BodyType.MultiStar: {
					throw new Exception("wat?");
				}
			}
		}

		/// <summary>
		/// Lays the counts out three per row, 80 apart and 30 per row, skipping types with a zero
		/// count so no gaps remain. With four types present, the offsets are (0,0), (80,0), (160,0)
		/// and (0,30).
		/// </summary>
		public void DrawSpecialAsteroids(SpriteBatch spriteBatch, float localAlpha, SpecialAsteroidContainer special, Vector2 localPosition, Matrix transformMatrix) { // local position
			// Half the height of a fixed sample string, used to centre each asteroid vertically on
			// its count text.
			float halfTextHeight = specialAsteroidCountText.Font.MeasureString("Get the fuck out of my source code, asshole").Y / 2f;
			int inLine = 0;
			int lineBreak = 0;

			spriteBatch.Begin(transformMatrix: transformMatrix);
			{
				for (int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++) {
					AsteroidType type = SpecialAsteroidContainer.AllSpecialAsteroids[i];
					int count = special.TypeCount(type);
					if (count <= 0) {
						continue;
					}

					Vector2 drawPosition = localPosition + new Vector2(inLine * 80, lineBreak * 30);

					// Text
					specialAsteroidCountText.TextBuilder.Remove(0, specialAsteroidCountText.TextBuilder.Length);
					specialAsteroidCountText.TextBuilder.ConcatFormat("{0}x", count);
					specialAsteroidCountText.SetAlign(Align.Left);
					((Container)specialAsteroidCountText).Position = drawPosition;
					((Container)specialAsteroidCountText).Alpha = localAlpha;
					((Container)specialAsteroidCountText).Draw(spriteBatch);

					// The asteroid is drawn to the right of its count, offset by TextHeight() +
					// 18.
					float shiftX = specialAsteroidCountText.TextHeight() + 18;

					// Asteroid
					specialAsteroids[type].Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), drawPosition + new Vector2(shiftX, halfTextHeight), 0.24f);
					inLine++;
					if (inLine >= 3) {
						inLine = 0;
						lineBreak++;
					}
				}
			}
			spriteBatch.End();
		}

		/// <summary>
		/// The thresholds match the bands in GetMonitorProgressRatio: 80 for planets, and 1500,
		/// 2000 and 3000 for stars. Any other type throws.
		/// </summary>
		public static string GetTitleOnMass(float mass, BodyType bodyType) {
			switch (bodyType) {
				case BodyType.Asteroid:
					return Strings.Get("asteroid");
				case BodyType.Planet:
					if (mass < 80f) {
						return Strings.Get("planet_small");
					} else {
						return Strings.Get("planet_life");
					}
				case BodyType.Star:
					if (mass < 1500) {
						return Strings.Get("star_small");
					} else if (mass >= 1500 && mass < 2000) {
						return Strings.Get("star_medium");
					} else if (mass >= 2000 && mass < 3000) {
						return Strings.Get("star_large");
					} else {
						return Strings.Get("star_neutron");
					}
				case BodyType.BlackHole:
					return Strings.Get("black_hole");
				default:
					throw new Exception("What?? no wai");
			}
		}

		/// <summary>
		/// Picks the title of the next band by passing a mass inside that band to GetTitleOnMass;
		/// for example, a planet of 50 gives GetTitleOnMass(180, Planet). A BlackHole returns a
		/// fixed, non-localized string.
		/// </summary>
		public static string GetNextTitleOnMass(float mass, BodyType bodyType) {
			switch (bodyType) {
				case BodyType.Asteroid:
					return GetTitleOnMass(20, BodyType.Planet);
				case BodyType.Planet:
					if (mass < 80) {
						return GetTitleOnMass(180, BodyType.Planet);
					} else {
						return GetTitleOnMass(1000, BodyType.Star);
					}
				case BodyType.Star:
					if (mass < 1500) {
						return GetTitleOnMass(1500, BodyType.Star);
					} else if (mass >= 1500 && mass < 2000) {
						return GetTitleOnMass(2000, BodyType.Star);
					} else if (mass >= 2000 && mass < 3000) {
						return GetTitleOnMass(3000, BodyType.Star);
					} else {
						return GetTitleOnMass(100000, BodyType.BlackHole);
					}
				case BodyType.BlackHole:
					return "Big Crunch";
				default:
					throw new Exception("What?? no wai");
			}
		}
	}
}
