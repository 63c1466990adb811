// Stand-in for java.nio.channels.spi.SelectorProvider (Java.Nio.Channels.Spi.SelectorProvider): opens selectors.
namespace Java.Nio.Channels.Spi
{
    public class SelectorProvider : Java.Lang.Object
    {
        private static readonly SelectorProvider Default = new SelectorProvider();

        private SelectorProvider()
        {
        }

        public static SelectorProvider Provider()
        {
            return Default;
        }

        public Selector OpenSelector()
        {
            return new Selector();
        }
    }
}
