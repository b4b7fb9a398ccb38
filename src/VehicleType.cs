/*
 * The drivable vehicle types, in garage order; Car0 is the free one.
 */
public enum VehicleType
{
    Car0,
    Car1,
    Car2,
    Car3,
    Car4,
    Car5,
    Car6,
    Car7,
    Car8,
    Car9
}
