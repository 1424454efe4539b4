/*
 * Two modes, EARTH and UNICYCLING, with values zero and one.
 */
namespace Character
{
    public enum AlicorningMode
    {
        EARTH,
        UNICYCLING
    }
}
