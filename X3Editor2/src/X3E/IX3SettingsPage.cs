/*
 * Callbacks a settings page receives: creation with its manager, display and closing.
 */
using System;

namespace GALRALIX.X3E
{
    public interface IX3SettingsPage : IDisposable
    {
        void OnDisplayed();
        void OnClosing();
        void OnCreated(IX3SettingsManager manager);
    }
}
