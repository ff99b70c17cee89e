/*
 * Supplies the news list, accepts personal news messages, and reports whether any message is still
 * unread.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Logic.Providers
{
    public interface INewsProvider
    {
        List<NewsEntry> GetNews();
        void Register(NewsMessage personalMessage);
        bool HasUnreadMessages { get; }
    }
}
