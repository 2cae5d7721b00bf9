/*
 * Stores a type and returns an ordinary new instance of it instead of a proxy; Invoke always
 * throws.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace System.Runtime.Remoting.Proxies
{
    internal class RealProxy
    {
        private Type _type;

        public RealProxy(Type type)
        {
            _type = type;
        }

        public Type GetProxiedType()
        {
            return _type;
        }

        /// <summary>
        /// Activator.CreateInstance needs an accessible parameterless constructor on the stored
        /// type, otherwise it throws.
        /// </summary>
        public virtual object GetTransparentProxy() 
        { return Activator.CreateInstance(_type); }

        public virtual IMessage Invoke(IMessage msg)
        {
            throw new Exception("Silverlight incompatible");
        }
    }
}
