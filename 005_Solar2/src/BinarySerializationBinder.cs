using System;
using System.Runtime.Serialization;
using System.Reflection;
namespace Solar2
{
    /// <summary>
    /// Maps type names stored in binary save data onto the types of the running build, so saves
    /// written on another platform or project can be read here.
    /// </summary>
    class BinarySerializationBinder : SerializationBinder
    {
        #region Constructors

        public BinarySerializationBinder()
        {
        }

        #endregion Constructors

        #region Methods // (1)

        /// <summary>
        /// Only the assembly name is rewritten for framework types; the type name passes through,
        /// since the framework namespaces match across platforms. Returns null when no match
        /// exists.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // For XNA, switch to the XNA assembly that was used to create it.
            // The version, culture and Public Key Token data is important, or the platforms won't be compatible.

            if (assemblyName.Contains("Microsoft.Xna.Framework"))
            {
                // XNA
                assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
            }
            else if (assemblyName.Contains("MonoGame.Framework.MacOS"))
            {
                // MonoGame Mac
                assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
            }
            else if (assemblyName.Contains("MonoGame.Framework.Linux"))
            {
                // MonoGame Linux
                assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
            }
            else if (assemblyName.Contains("MonoGame.Framework.iOS"))
            {
                // MonoGame iOS
                assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
            }
            else if (assemblyName.Contains("MonoGame.Framework.Android"))
            {
                // MonoGame Android
                assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
            }

            // For the current assembly
            if (assemblyName.Contains("Solar2.Android"))
                assemblyName = typeof(AsteroidType).Assembly.FullName;

            // For Solar 2
            if (typeName.Contains("Solar2.Android"))
            {
                // Example: "Solar2.Android.AsteroidType" becomes "Solar2.AsteroidType", the
                // namespace this build declares.
                typeName = typeName.Replace("Solar2.Android", "Solar2");
            }

            // Returns an appropriate object to deserialize. Return the new object
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));;
        }

        #endregion Methods
    }
}
