/*
 * An empty class whose constructor does nothing and holds no state.
 */
using System.Security.Cryptography;

namespace Alsaren.miviVel.XunFeiAudio
{
    public class Placeholder
    {
        public Placeholder()
        {

        }
    }
}
