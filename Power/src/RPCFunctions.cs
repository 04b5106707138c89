/*
 * Three signatures that compute a float: from a 3D listener and emitter, from the audio manager
 * plus a local value, or from the manager alone.
 */
using Microsoft.Xna.Framework.Audio;

namespace Power
{
    public delegate float RPCFunctionOn3D(AudioListener listener, AudioEmitter emitter);
    public delegate float RPCFunctionOnLocalVariable(AudioManager manager, float localValue);
    public delegate float RPCFunctionOnVariable(AudioManager manager);
}
