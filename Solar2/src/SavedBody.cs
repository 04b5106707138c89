/*
 * Serializable record of one body and, through moons, of its whole orbiting system: type, mass,
 * shield, graphics, orbit state, life and special asteroids. SavedBodyManager fills and reads it.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Solar2;

[Serializable]
public class SavedBody
{
  public BodyType type;
  public Vector2 relativePosition;
  public float mass;
  public float shield;
  public AsteroidType asteroidType;
  public uint color1;
  public uint color2;
  public int texture1;
  public int texture2;
  public float textureRotation;
  public float orbitAngle;
  public float orbitSpeed;
  public List<AsteroidType> specialAsteroids = new List<AsteroidType>(50);
  public LifeValues lifeValues = new LifeValues();
  public List<SavedBody> moons = new List<SavedBody>(20);
}
