using System.Security;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// An object that can be made read-only once it is in use.
    /// </summary>
    public interface ISealable
    {
        void Seal();

        bool IsSealed { get; }
    }

    /// <summary>
    /// Base of the objects that refuse changes once sealed: setters call <see cref="VerifyNotSealed"/>.
    /// </summary>
    public abstract class SealableBase : ISealable
    {
        private bool _sealed;

        public virtual void Seal()
        {
            this._sealed = true;
        }

        /// <summary>
        /// True once sealed and when every member that can be sealed is sealed too.
        /// </summary>
        public bool IsSealed
        {
            get { return this._sealed && this.VerifyMembersSealed(); }
        }

        internal virtual bool VerifyMembersSealed()
        {
            return true;
        }

        public static void VerifyNotSealed(ISealable sealable)
        {
            if (sealable != null && sealable.IsSealed)
            {
                throw new SecurityException("The object is sealed and cannot be changed.");
            }
        }
    }
}
