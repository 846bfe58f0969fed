/*
 * Carries the PlayerIndex of the player behind an event, fixed at construction and exposed
 * read-only.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameStateManagementSample
{
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
