// Stand-in for Plugin.Share: there is no other app to share with, so a share is recorded in
// CrossShare.SharedMessages (oldest first). Only the members the app uses.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        static readonly List<ShareMessage> _shared = new List<ShareMessage>();

        public static IShare Current { get; } = new ShareImplementation();

        public static IReadOnlyList<ShareMessage> SharedMessages
        {
            get { lock (_shared) return _shared.ToArray(); }
        }

        class ShareImplementation : IShare
        {
            public Task<bool> Share(ShareMessage message)
            {
                lock (_shared) _shared.Add(message);
                return Task.FromResult(true);
            }
        }
    }
}
