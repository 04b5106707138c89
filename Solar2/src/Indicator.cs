/*
 * Draws an on-screen pointer from the player toward a game object or a fixed world point, in four
 * styles: plain arrow, mission icon, black-hole icon, or twin distance arrows. An Activate method
 * picks the style and target and resets the fade and blink state. Each frame Update converts the
 * player and target positions to screen space and derives angle, distance, indicator offset and
 * fade, and Draw renders from those values. A removed indicator keeps pointing at its target's
 * last position while it fades out, then hands itself back to its manager.
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using System;

namespace Solar2
{
	public class Indicator : IDrawableObject
	{
		public IndicatorManager manager;
		#region TARGET

		/// <summary>
		/// Last known player position, kept so the indicator still has an origin on frames where
		/// the player has no controlled object.
		/// </summary>
		private Vector2 latestPlayerPos = Vector2.Zero;
		private IndicatorTargetDestroyed targetDestroyedCallback = null;
		/// <summary>
		/// When set, the target's live position wins over targetPosition; see GetTargetPosition.
		/// </summary>
		private GameObject target = null;
		private Vector2 targetPosition = Vector2.Zero;

		#endregion

		#region ENUMS

		private enum IndicatorType
		{
			None,
			Simple,
			Mission,
			BlackHole,
			SimpleDistance
		}

		#endregion

		#region VARIABLES

		private Vector2 centerPos = Vector2.Zero;
		private float rotation = 0.0f;
		private float scale = 1.0f;
		private Color color = Color.White;
		public float Distance = 0.0f;
		/// <summary>
		/// World distance over which the twin arrows in Draw spread to full separation; the
		/// per-type Activate methods override it.
		/// </summary>
		private float arrowMaxDist = 15000.0f;

		/// <summary>
		/// Screen-space length from the player to the target, recomputed every Update.
		/// </summary>
		private float interfaceTargetDistance = 0.0f;

		/// <summary>
		/// Screen offset of the indicator from the player, eased toward the value Update picks each
		/// frame.
		/// </summary>
		private DynamicEasedFloat actualIndicatorDistance = new DynamicEasedFloat( 5.0f );
		private EasedFloat alpha = new EasedFloat( 0.5f, Ease.quadEaseIn );

		private float interfaceAlpha = 1.0f;

		private IndicatorType type = IndicatorType.None;
		private int iconAnimIndex = -1;

		private bool alwaysDraw = false;

		private const float blinkTime = 0.25f;
		private const int blinkTicks = 6;
		private Timer blinkTimer = new Timer( blinkTime, blinkTicks );
		private bool isVisible = false;

		private bool isRemoving = false;

		#endregion

		#region CONSTRUCTOR

		public Indicator( IndicatorManager manager )
		{
			this.manager = manager;
		}

		#endregion

		#region METHODS

		#region ACTIVATION

		public void ActivateSimple( GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			type = IndicatorType.Simple;
			SetTarget( target, targetDestroyedCallback );
			this.color = color;
			this.scale = scale;
			alwaysDraw = true;

			ResetVars();
		}

		public void ActivateSimple( Vector2 targetPosition, Color color, float scale )
		{
			type = IndicatorType.Simple;
			SetTarget( targetPosition );
			this.color = color;
			this.scale = scale;
			alwaysDraw = true;

			ResetVars();
		}

		public void ActivateMission( GameObject target, Color color, float scale, int iconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			type = IndicatorType.Mission;
			this.iconAnimIndex = iconAnimIndex;
			SetTarget( target, targetDestroyedCallback );
			this.color = color;
			this.scale = scale;
			arrowMaxDist = 15000.0f;
			alwaysDraw = false;

			// ForceTicks(false) replaces the blink that ResetVars just started, so mission
			// indicators show steadily from the first frame.
			ResetVars();
			ForceTicks( false );
		}

		public void ActivateMission( Vector2 targetPosition, Color color, float scale, int iconAnimIndex )
		{
			type = IndicatorType.Mission;
			this.iconAnimIndex = iconAnimIndex;
			SetTarget( targetPosition );
			this.color = color;
			this.scale = scale;
			alwaysDraw = false;
			arrowMaxDist = 15000.0f;

			ResetVars();
			ForceTicks( false );
		}

		public void ActivateBlackHole( GameObject target )
		{
			type = IndicatorType.BlackHole;
			SetTarget( target, null );
			scale = 0.6f;
			color = Color.Red;
			alwaysDraw = true;
			arrowMaxDist = 5000;

			ResetVars();
		}

		public void ActivateSimpleDistance( GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			type = IndicatorType.SimpleDistance;
			SetTarget( target, targetDestroyedCallback );
			this.color = color;
			this.scale = scale;
			alwaysDraw = true;
			this.arrowMaxDist = arrowMaxDist;

			ResetVars();
		}

		public void ActivateSimpleDistance( Vector2 targetPosition, Color color, float scale, float arrowMaxDist )
		{
			type = IndicatorType.SimpleDistance;
			SetTarget( targetPosition );
			this.color = color;
			this.scale = scale;
			alwaysDraw = true;
			this.arrowMaxDist = arrowMaxDist;

			ResetVars();
		}

		/// <summary>
		/// With doTicks the timer restarts at 6 ticks of 0.25 s, and Update flips isVisible on each
		/// tick, giving a brief blink; without it the timer gets no ticks. Either way the indicator
		/// starts visible.
		/// </summary>
		public void ForceTicks( bool doTicks )
		{
			if ( doTicks )
				blinkTimer.Reset( blinkTime, blinkTicks );
			else
				blinkTimer.Reset( 0.0f, 0 );

			isVisible = true;
		}

		private void ResetVars()
		{
			// MaxValue until the first Update computes a real distance.
			Distance = float.MaxValue;
			isRemoving = false;

			// The fade restarts from zero and heads back to full.
			alpha.AbsoluteValue = 0.0f;
			alpha.Value = 1.0f;

			actualIndicatorDistance.AbsoluteValue = 0.0f;
			// Seeds the origin from the camera center in case the player has no controlled object
			// on the first Update.
			latestPlayerPos = manager.world.Camera.CameraCenter();

			ForceTicks( true );
		}

		#endregion

		#region TARGET METHODS

		public void SetTarget( GameObject target, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			this.target = target;
			this.targetDestroyedCallback = targetDestroyedCallback;

			// Zeroed because the live target supplies the position from now on.
			targetPosition = Vector2.Zero;
		}

		public void SetTarget( Vector2 targetPosition )
		{
			target = null;
			targetDestroyedCallback = null;

			this.targetPosition = targetPosition;
		}

		public bool HasTarget()
		{
			return target != null;
		}

		public Vector2 GetTargetPosition()
		{
			return target != null ? target.position : targetPosition;
		}

		/// <summary>
		/// Marks the indicator for a fade-out instead of returning it at once. The target's current
		/// position is copied so the arrow keeps pointing there after the reference is dropped, and
		/// repeated calls do nothing once removal has begun.
		/// </summary>
		public void Remove()
		{
			if ( isRemoving )
				return;

			if ( target != null )
				targetPosition = target.position;

			target = null;
			targetDestroyedCallback = null;

			isRemoving = true;

			alpha.Value = 0.0f;
		}

		private void ActualRemove()
		{
			manager.ReturnObject( this );
		}

		#endregion

		#endregion

		#region INHERITED METHODS

		public void Update( float elapsed, float interfaceAlpha )
		{
			this.interfaceAlpha = interfaceAlpha;
			// A target that has gone inactive fires the callback once and starts removal. Remove
			// clears the target, so later frames skip this branch and point at the stored
			// position.
			if ( target != null && !target.isActive ) {
				if ( targetDestroyedCallback != null )
					targetDestroyedCallback.Invoke( target, this );
				Remove();
				return;
			}

			alpha.Update( elapsed );
			actualIndicatorDistance.Update( elapsed );

			if ( blinkTimer.Completed )
				isVisible = true;
			else if ( blinkTimer.Update( elapsed ) )
				isVisible = !isVisible;

			// When the fade reads below 0.01 the indicator goes back to the manager's pool.
			if ( isRemoving ) {
				if ( alpha.Value < 0.01f )
					ActualRemove();
			}

			if ( manager.world.Player.Control != null )
				latestPlayerPos = manager.world.Player.Control.position;

			centerPos = manager.world.Camera.CameraToScreen( latestPlayerPos );
			Vector2 v = Vector2.Subtract( manager.world.Camera.CameraToScreen( GetTargetPosition() ), centerPos );
			interfaceTargetDistance = v.Length();
			rotation = (float)Math.Atan2( v.Y, v.X );

			Distance = Vector2.Subtract( GetTargetPosition(), latestPlayerPos ).Length();

			// INDICATOR POSITION
			float maxIndicatorDistance = 190.0f * WorldCamera.ZoomFactor;
			float minIndicatorDistance = 150.0f;
			if ( manager.world.Camera.OnScreen( GetTargetPosition(), -120.0f ) ) {
				actualIndicatorDistance.Value = interfaceTargetDistance - minIndicatorDistance;
			}
			else {
				actualIndicatorDistance.Value = maxIndicatorDistance;
			}

			// Plain and distance arrows fade out once the target is within 300 screen px (offset
			// under 150) and fade back in beyond that. The AbsoluteValue checks stop a new fade
			// from restarting every frame.
			if ( !isRemoving && ( type == IndicatorType.Simple || type == IndicatorType.SimpleDistance ) ) {
				if ( actualIndicatorDistance.Value < minIndicatorDistance && alpha.AbsoluteValue != 0.0f ) {
					alpha.Value = 0.0f;
				}
				else if ( actualIndicatorDistance.Value >= minIndicatorDistance && alpha.AbsoluteValue != 1.0f ) {
					alpha.Value = 1.0f;
				}
			}
		}

		public void Draw( SpriteBatch spriteBatch, SpriteSheet spritesheet )
		{
			// Nothing is drawn while the game is paused, during the off phase of a blink, or in
			// the BigCrunch stage.
			if ( !( !manager.world.epsilon.isPaused && isVisible ) )
				return;
			if ( manager.world.God.GameStage == GameStage.BigCrunch )
				return;

			float finalScale = scale * IndicatorManager.InterfaceScale;
			// Places the sprite along the player-to-target angle at the eased offset from the
			// player's screen position.
			Vector2 drawPosition = centerPos + Funk.Polar( rotation, actualIndicatorDistance.Value );
			bool drawsArrow = false;

			float minArrowDist = 500.0f;
			float arrowMinAlpha = 1.0f;
			switch ( type ) {
				case IndicatorType.Mission: {
						float alpha = 0.4f * this.alpha.Value;

						// Only mission indicators have alwaysDraw false, so only they also fade
						// with the manager's interface transition.
						if ( !alwaysDraw ) {
							alpha *= interfaceAlpha;
						}

						arrowMinAlpha = alpha;
						drawsArrow = true;

						Anim iconAnim = spritesheet.GetAnim( 11 ); // Circle
						Anim anim = spritesheet.GetAnim( iconAnimIndex );
						spriteBatch.Draw( spritesheet.Texture, drawPosition, iconAnim.GetRectangle(), color * alpha, 0.0f, iconAnim.GetOrigin(), finalScale * 0.6f, SpriteEffects.None, 1.0f );
						// The icon is drawn at 2.5× the ring's alpha so it stands out inside the
						// ring.
						spriteBatch.Draw( spritesheet.Texture, drawPosition, anim.GetRectangle(), color * alpha * 2.5f, 0.0f, anim.GetOrigin(), finalScale * 0.5f, SpriteEffects.None, 1.0f );
					}
					break;
				case IndicatorType.BlackHole: {
						float alpha = 0.6f * this.alpha.Value;

						if ( !alwaysDraw ) {
							alpha *= interfaceAlpha;
						}

						arrowMinAlpha = alpha;
						drawsArrow = true;

						Anim spriteAnim = spritesheet.GetAnim( 12 ); // Black hole
						spriteBatch.Draw( spritesheet.Texture, drawPosition, spriteAnim.GetRectangle(), Color.White * alpha, 0.0f, spriteAnim.GetOrigin(), finalScale * 0.6f, SpriteEffects.None, 1.0f );
					}
					break;
				case IndicatorType.Simple: {
						float alpha = 0.4f * this.alpha.Value;

						if ( !alwaysDraw ) {
							alpha *= interfaceAlpha;
						}

						Anim anim = spritesheet.GetAnim( 25 ); // Arrow
						// Adds a quarter turn to the screen angle so the sprite lines up with the
						// direction to the target.
						spriteBatch.Draw( spritesheet.Texture, drawPosition, anim.GetRectangle(), color * alpha, rotation + (float)( Math.PI / 2.0f ), anim.GetOrigin(), finalScale, SpriteEffects.None, 1.0f );
					}
					break;
				case IndicatorType.SimpleDistance: {
						float alpha = 0.4f * this.alpha.Value;

						if ( !alwaysDraw ) {
							alpha *= interfaceAlpha;
						}

						arrowMinAlpha = alpha;
						drawsArrow = true;
					}
					break;
				default:
					break;
			}

			if ( drawsArrow ) {
				Anim anim = spritesheet.GetAnim( 10 ); // Arrow without tail
				// Maps world distance to arrow spread; for example, Distance 8000 with
				// arrowMaxDist 15000 gives (8000 − 500) / 15000 = 0.5, so each arrow sits 4 px
				// from the center. Below 500 the value turns negative (clamped at −0.05), and the
				// two arrows swap sides.
				float distAlpha = MathHelper.Clamp( ( Distance - minArrowDist ) / arrowMaxDist, -0.05f, 1.0f );
				float arrowDist = 8.0f * distAlpha;
				Vector2 centerArrowDist = new Vector2( 0.0f, arrowDist );
				Funk.RotateVector( ref centerArrowDist, rotation );
				// Second arrow on the opposite side of the center, drawn flipped vertically with a
				// matching origin so the pair mirror each other.
				Vector2 centerArrowDistMin = new Vector2( 0.0f, -arrowDist );
				Funk.RotateVector( ref centerArrowDistMin, rotation );

				Rectangle arrowRect = anim.GetRectangle();
				spriteBatch.Draw( spritesheet.Texture, drawPosition + centerArrowDist, arrowRect, color * arrowMinAlpha, rotation + (float)( Math.PI / 2.0f ), anim.GetOrigin(), finalScale * 0.4f, SpriteEffects.None, 1.0f );
				spriteBatch.Draw( spritesheet.Texture, drawPosition + centerArrowDistMin, arrowRect, color * arrowMinAlpha, rotation + (float)( Math.PI / 2.0f ),
								  Funk.FlippedOrigin( SpriteEffects.FlipVertically, anim.GetOrigin(), arrowRect ), finalScale * 0.4f, SpriteEffects.FlipVertically, 1.0f );
			}
		}
		#endregion
	}
}
