/*
 * Counts down from a start time set by Initialize. UpdateCountDown is called once per frame to
 * subtract the elapsed seconds, carry across minute boundaries and set newSecond whenever the
 * whole-second value changes, and TimeIsUp and the getters read the truncated minutes and seconds.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct TIMER
    {
        int minutes;
        int seconds;

        float totalMinutes;
        float totalSeconds;

        int oldSeconds;
        public bool newSecond; //Check if time changed by 1 second

        // INITIALIZE TIMER DATA
        public void Initialize( int minutes, int seconds )
        {
            this.newSecond = false;
            this.minutes = minutes;
		    this.seconds = seconds;

		    this.totalSeconds = seconds;
		    this.totalMinutes = minutes;
        }
        public void UpdateCountDown(float timeDelta)
        {
            this.oldSeconds = this.seconds;
            this.totalSeconds -= timeDelta;
            // Only one minute is borrowed per call; starting from 2:00, the first update leaves
            // totalSeconds slightly negative, so it becomes 60 minus the delta and the clock reads
            // 1 : 59.
            if (this.totalSeconds <= 0.0f)
            {
                this.totalSeconds += 60;
                this.totalMinutes--;
            }
            this.minutes = (int)this.totalMinutes;
            this.seconds = (int)this.totalSeconds;
            if (this.seconds != this.oldSeconds)
            {
                this.newSecond = true;
            }
            else
            {
                this.newSecond = false;
            }
            if ( minutes < 0 ) minutes = 0;
            if ( seconds < 0 ) seconds = 0;
        }
        public bool TimeIsUp()
        {
            // Values are truncated to whole numbers, so this becomes true as soon as less than one
            // second is left in the last minute.
            if ( this.minutes == 0 && this.seconds == 0 )
            {
                return true;
            }
            return false;
        }

        // COMPUTE TIME STRING WITH ZERO
        public int GetMinutes()
        {
            return this.minutes;
        }
        public int GetSeconds()
        {
            return this.seconds;
        }
        public string GetTimeString()
        {
                // Pads the seconds only: 1 minute 5 seconds gives "1 : 05".
                if (this.seconds < 10)
                {
                    return this.minutes.ToString() + " : 0" + this.seconds.ToString();
                }
                return this.minutes.ToString() + " : " + this.seconds.ToString();
        }
    }
}
