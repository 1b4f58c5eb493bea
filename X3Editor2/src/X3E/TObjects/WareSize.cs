/*
 * Ware sizes from tiny to station, numbered 0 to 5 in order.
 */
namespace GALRALIX.X3E.TObjects
{
    public enum WareSize
    {
        tiny,
        small,
        medium,
        large,
        extraLarge,
        station
    }
}
