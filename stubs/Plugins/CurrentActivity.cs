// Stand-in for Plugin.CurrentActivity: keeps the activity it is given.
namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        public object Activity { get; private set; }

        public void Init(object activity, object bundle)
        {
            Activity = activity;
        }
    }
}
