/*
 * Registers a progress callback; fileName is optional and defaults to null.
 */
using System;

namespace Shifter.DependencyInterface
{
    public interface IFirmwareProgress
    {
        void SetProgressDelegate(Delegate progressDelegate, string fileName = null);
    }
}
