/*
 * Runs a supplied delegate on Dispose, so a using block pairs work with its cleanup; Nop gives an
 * empty cleanup.
 */
using System;

namespace SvgRendererLibrary.Helpers
{
    public delegate void ScopeGuardDelegate();
    public class ScopeGuard : IDisposable
    {
        private readonly ScopeGuardDelegate _cleanup;

        public ScopeGuard(ScopeGuardDelegate d)
        {
            _cleanup = d;
        }

        public static void Nop() { }

        public void Dispose()
        {
            _cleanup();
        }
    }
}
