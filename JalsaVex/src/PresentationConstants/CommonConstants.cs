namespace PresentationConstants
{
    public static class CommonConstants
    {
        // The most points of interest one query returns.
        public const int Limit = 500;

        // In metres.
        public const int RadiusInParis = 1000;
    }
}
