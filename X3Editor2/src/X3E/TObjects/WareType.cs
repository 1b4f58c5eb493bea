/*
 * Ware categories, numbered from 0 in the listed order.
 */
namespace GALRALIX.X3E.TObjects
{
    public enum WareType
    {
        energy,
        biological,
        food,
        mineral,
        technology,
        natural,
        WT_AMMUNITION,
    }
}
