using System;

namespace Cedar
{
    /// <summary>
    /// IDisposable whose Dispose runs the virtual Dispose(bool) once; ThrowIfDisposed guards the
    /// members that need the object alive.
    /// </summary>
    public abstract class DisposableEx : IDisposable
    {
        private bool disposed = false;

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
                disposed = true;
            }
        }

        protected virtual void Dispose(bool fDisposing)
        {
        }

        protected void ThrowIfDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().Name);
        }
    }
}
