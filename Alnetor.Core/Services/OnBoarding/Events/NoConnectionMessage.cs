/*
 * Event data carrying one text message, fixed at construction because the setter is private.
 */
using System;

namespace Alnetor.Core.Services.OnBoarding.Events
{
    public class NoConnectionMessage : EventArgs
    {
        public NoConnectionMessage(string story)
        {
            Story = story;
        }

        public string Story { get; private set; }
    }
}
