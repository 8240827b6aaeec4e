using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameUtility
{
    private enum Magnitudes
    {
        K, // Thousand
        M, // Million
        G, // Billion
        T, // Trillion
        P, // Quadrillion
        E, // Quintillion
        Z, // Sextillion
        Y  // Septillion
    }

    // Optimized string magnitudes
    private static readonly Magnitudes[] magnitudes = (Magnitudes[])Enum.GetValues(typeof(Magnitudes));
    private static readonly string[] magnitudesLategame = new string[]
    {
      "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m",
      "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z"
    };

    //Math Constants
    private static readonly double ln0_01 = Math.Log(0.01);
    private static readonly double ln1000 = Math.Log(1000);

    [Serializable]
    private class TimeStamp
    {
        [SerializeField]
        private int d, m, y, h, i, s;

        public int Day
        {
            get { return d; }
        }

        public int Month
        {
            get { return m; }
        }

        public int Year
        {
            get { return y; }
        }

        public int Hour
        {
            get { return h; }
        }

        public int Minute
        {
            get { return i; }
        }

        public int Second
        {
            get { return s; }
        }

        private DateTime dateTime;
        public DateTime DateTime
        {
            get
            {
                // Built on first read from the serialized fields and cached; an invalid date
                // throws ArgumentOutOfRangeException.
                if (dateTime == default(DateTime))
                {
                    dateTime = new DateTime(Year, Month, Day, Hour, Minute, Second);
                }

                return dateTime;
            }
        }
    }

    /// <summary>
    /// Expects JSON with the integer fields d, m, y, h, i and s.
    /// </summary>
    public static DateTime ParseTime(string json)
    {
        return JsonUtility.FromJson<TimeStamp>(json).DateTime;
    }

    public static string GetTime(double seconds)
    {
        // Rounding first means 59.6 becomes 60 and prints "1m"; zero or negative input gets a "-"
        // prefix, so 0 prints "-".
        seconds = Math.Round(seconds);
        string result = string.Empty;
        if (seconds <= 0)
        {
            result = "-";
            seconds = Math.Abs(seconds);
        }

        int secs = (int)seconds % 60;
        int mins = (int)Math.Floor(seconds / 60) % 60;
        int hrs = (int)Math.Floor(seconds / 3600) % 24;
        // Days wrap at 365 and years are dropped, e.g. 90061 gives "1d 1h 1m 1s".
        int days = (int)Math.Floor(seconds / 86400) % 365;
        List<string> timerStrings = new List<string>() { days > 0 ? days.ToString() + "d" : string.Empty, hrs > 0 ? hrs.ToString() + "h" : string.Empty, mins > 0 ? mins.ToString() + "m" : string.Empty, secs > 0 ? secs.ToString() + "s" : string.Empty };
        string timeText = "&";
        for (int i = 0; i < timerStrings.Count; i++)
        {
            if (!string.IsNullOrEmpty(timerStrings[i]))
            {
                timeText += timerStrings[i] + " ";
            }
        }

        return result + timeText.Replace("&", string.Empty).Trim();
    }

    public static Vector2 Ease(Vector2 src, Vector2 dst, float ease)
    {
        return src + (dst - src) * ease;
    }

    public static Vector3 Ease(Vector3 src, Vector3 dst, float ease)
    {
        return src + (dst - src) * ease;
    }

    /// <summary>
    /// Channels divide by 256, so 255 maps to about 0.996 and only 256 reaches 1.
    /// </summary>
    public static Color ParseColor(int r, int g, int b, int a = 256)
    {
        return new Color(Mathf.Clamp01((float)r / 256), Mathf.Clamp01((float)g / 256), Mathf.Clamp01((float)b / 256), Mathf.Clamp01((float)a / 256));
    }

    public static double Lerp(double a, double b, float value)
    {
        return a + (b - a) * value;
    }

    public static string GetFormattedGameResource(double value)
    {
        if (value < 0)
        {
            // Negative values are nudged down before truncating toward zero, e.g. -2.995 gives -3.
            return ((int)(value - 0.01)).ToString();
        }

        // Below 100000 the plain integer is shown, e.g. 99999.995 gives 100000.
        if (value < 100000)
        {
            return ((int)(value + 0.01)).ToString();
        }

        // Magnitude is offset by the log of 0.01, so 100000 to 99999999 get 1 (K) and 1e8 gets 2
        // (M), e.g. 250000 prints "250K".
        int magnitude = Magnitude(value);
        if (UIScreenSettings.ScientificNotation)
        {
            return value.ToString("0.##E-000");
        }
        else if (magnitude - 1 < magnitudes.Length)
        {
            return string.Format("{0:0}{1}", (int)(value * Math.Pow(0.001, magnitude)), magnitudes[magnitude - 1]);
        }
        else
        {
            // Past the Y suffix, letters continue: the first magnitude beyond Y maps to -1 and
            // prints "-a", the next to "a".
            int alphabetMagnitude = magnitude - magnitudes.Length - 1;
            return string.Format("{0:0}{1}", (int)(value * Math.Pow(0.001, magnitude)), NumberToAlphabetic(alphabetMagnitude));
        }
    }

    /// <summary>
    /// Bijective base 26 over a..z, e.g. 0 is "a", 25 is "z", 26 is "aa".
    /// </summary>
    private static string NumberToAlphabetic(int number)
    {
        if (number < 0)
        {
            return "-" + NumberToAlphabetic(-number - 1);
        }

        int quotient = number / 26;
        int remainder = number % 26;
        string letter = magnitudesLategame[remainder];

        if (quotient == 0)
        {
            return string.Empty + letter;
        }

        return NumberToAlphabetic(quotient - 1) + letter;
    }

    private static int Magnitude(double value)
    {
        return (int)Math.Floor((Math.Log(value) + ln0_01) / ln1000);
    }

    // [State: Verified][Title: Get Angle][Desciption: Finds the angle between two vectors, and returns a float instead of vector3, allowing it to be used when Quaternion.LookAt is too hard to use in Unity's rendering pipes]
    public static float GetAngleBetweenTwoPoints(Vector2 a, Vector2 b)
    {
        // x comes before y in Atan2, so 0 degrees points along +y and angles grow clockwise.
        return (Mathf.Atan2((b - a).x, (b - a).y) * Mathf.Rad2Deg);
    }

    // [State: Verified][Title: Rotating a Point in Screen Space][Description: Just uses some simple trig to rotate a point in screen space... doesnt work right in world space because of difference in space coords]
    public static Vector2 RotatePoint2D(Vector2 point, Vector2 center, float angleInDegrees)
    {
        // Get The Cos and Sin of the rotation
        float sin = Mathf.Sin(angleInDegrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(angleInDegrees * Mathf.Deg2Rad);

        // Translate the point back to the center
        point.x -= center.x;
        point.y -= center.y;

        // Temp Vector2 for the point
        Vector2 returnVal;
        returnVal = new Vector2();

        // Perform the rotation
        returnVal.x = (point.x * cos) - (point.y * sin);
        returnVal.y = (point.x * sin) + (point.y * cos);

        // Translate the point back off the center;
        returnVal.x += center.x;
        returnVal.y += center.y;

        // return our value
        return returnVal;
    }

    // [State: Verified][Title: Find My Child][Description: Function on Transform that would help find my child names something ... could be used in future if i want to find a child not having to know the path to it, it could find the first child relative to the root which is named something]
    public static Transform GetChild(Transform root, string name)
    {
        Queue<Transform> q = new Queue<Transform>();
        q.Enqueue(root);
        while (q.Count != 0)
        {
            Transform transform = q.Dequeue();

            for (int i = 0; i < transform.childCount; i++)
            {
                q.Enqueue(transform.GetChild(i));
                if (transform.GetChild(i).name == name)
                {
                    q.Clear();
                    return transform.GetChild(i);
                }
            }
        }

        return null;
    }
}
