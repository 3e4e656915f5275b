using System;

namespace CasinoGames
{
    /// <summary>
    /// The data of the takeBet socket event: the room whose waiting win is taken.
    /// </summary>
    [Serializable]
    public class TakeBetData<T>
    {
        public T roulleteRoomId;

        public TakeBetData(T m_roulleteRoomId)
        {
            roulleteRoomId = m_roulleteRoomId;
        }
    }
}
