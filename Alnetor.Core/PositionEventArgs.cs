/*
 * Event arguments carrying a Position, which is set through the property after construction.
 */
using System;
using Alnetor.Core.Services.Location;

namespace Alnetor.Core
{
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs()
        {
        }

        public Position Position { get; set; }
    }
}
