/*
 * Contract for a remote display: Initialize takes the untyped content callback, UnlockRDI toggles
 * access for a connected device, and six methods relay button presses.
 */
using System;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface IAgRemote
    {
        void Initialize(Delegate displayContentDelegate);

        void UnlockRDI(Boolean onOff, DeviceModel connectedDevice);

        void EnterButtonPressed();

        void EscButtonPressed();

        void LeftButtonPressed();

        void UpButtonPressed();

        void DownButtonPressed();

        void RightButtonPressed();
    }
}
