namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// Speeddials orientation types.
    /// </summary>
    public enum SpeeddialsOrientationType
    {
        /// <summary>
        /// Horizontal or vertical layout of the speed dial buttons.
        /// </summary>
        Horizontal,
        Vertical
    }
}
