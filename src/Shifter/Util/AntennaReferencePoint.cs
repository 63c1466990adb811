namespace Shifter.Util
{
    /// <summary>
    /// The point of the vehicle the antenna's fore/aft offset is measured from.
    /// </summary>
    public enum AntennaReferencePoint
    {
        FRONT_AXLE,
        REAR_AXLE,
        CENTER_OF_ROTATION
    }
}
