namespace Shifter.Database.Model
{
    /// <summary>
    /// How the autopilot steers a vehicle. A value is the _id in the autopilot_platform_option table
    /// and in vehicle_model.autopilotPlatformOptionId, so a number must never change.
    /// </summary>
    public enum AutopilotPlatformOptions
    {
        HYDRAULIC_VALVE = 0,
        STEERING_MOTOR = 1,
        FACTORY_STEER_READY = 2
    }
}
