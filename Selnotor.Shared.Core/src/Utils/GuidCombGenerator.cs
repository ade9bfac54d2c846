using System;

namespace Selnotor.Shared.Core.Utils;

public static class GuidCombGenerator
{
    private static readonly long BaseDateTicks = new DateTime(1900, 1, 1).Ticks;

    public static Guid Generate()
    {
        // build from a time component and the Guid component
        byte[] destinationArray = Guid.NewGuid().ToByteArray();
        
        DateTime now = DateTime.UtcNow;
        TimeSpan datePart = new TimeSpan(now.Ticks - BaseDateTicks);
        TimeSpan timePart = now.TimeOfDay;

        // convert the date (days) and number of ticks in a DateTime into a byte array
        byte[] dateBytes = BitConverter.GetBytes(datePart.Days);
        // Counts 1/300-second units since midnight; a full day is about 25,920,000 units, so four
        // bytes hold it.
        byte[] tickBytes = BitConverter.GetBytes((long) (timePart.TotalMilliseconds / 3.333333));

        // reverse the byte arrays, as they need to be placed in the buffer in "network" order (Big-Endian)
        Array.Reverse(dateBytes);
        Array.Reverse(tickBytes);

        // fold the date and time components into the guid byte array
        Array.Copy(dateBytes, dateBytes.Length - 2, destinationArray, destinationArray.Length - 6, 2);
        Array.Copy(tickBytes, tickBytes.Length - 4, destinationArray, destinationArray.Length - 4, 4);

        return new Guid(destinationArray);
    }
}
