/*
 * A property attribute that records which time units, days, hours, minutes and seconds, are to be
 * shown for the marked field. The parameterless form shows minutes and seconds.
 */
namespace WelbeVel.TimeHelper
{
    using UnityEngine;

    public class DisplayTimeAttribute : PropertyAttribute
    {
        public readonly bool ShowDays;

        public readonly bool ShowHours;

        public readonly bool ShowMinutes;

        public readonly bool ShowSeconds;

        /// <summary>
        /// Only the seconds flag must be given; omitted flags leave minutes on and hours and days
        /// off.
        /// </summary>
        public DisplayTimeAttribute(bool showSeconds, bool showMinutes = true, bool showHours = false, bool showDays = false)
        {
            this.ShowSeconds = showSeconds;
            this.ShowMinutes = showMinutes;
            this.ShowHours = showHours;
            this.ShowDays = showDays;
        }

        public DisplayTimeAttribute()
        {
            this.ShowSeconds = true;
            this.ShowMinutes = true;
            this.ShowHours = false;
            this.ShowDays = false;
        }
    }
}
