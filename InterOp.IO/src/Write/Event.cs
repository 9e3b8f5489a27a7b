/*
 * Appends one binary event record (timestamp, lane, tile, cycle, event code, value and elapsed
 * times) to a caller-supplied stream, optionally preceded by a header. The record is sized with
 * Size.Of, filled in that same field order in a buffer, then copied to the stream.
 */
using System;
using System.Text;
using InterOp.Model.Enums;
using System.IO;

namespace InterOp.IO.Write
{
    public class Event
    {

        public static void LogEventMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, DateTime pointTime, long pointTicks, Model.Enums.EventType e, int value, double elapsedMilliseconds, long elapsedTicks)
        {
            // Sums to 52 bytes: 8 each for the three longs and the double, and 4 each for lane,
            // tile, cycle, event code and value; it must match the write order below.
            var record_length = Size.Of(pointTime.ToBinary()) +
                                Size.Of(pointTicks) +
                                Size.Of(lane) +
                                Size.Of(tile) +
                                Size.Of(cycle) +
                                Size.Of((int)e) +
                                Size.Of(value) +
                                Size.Of(elapsedMilliseconds) +
                                Size.Of(elapsedTicks);

            var record = new Byte[record_length];
            using (var ms = new MemoryStream(record, 0, record_length))
            using (var writer = new BinaryWriter(ms))
            {
                writer.Write(pointTime.ToBinary());
                writer.Write(pointTicks);
                writer.Write(lane);
                writer.Write(tile);
                writer.Write(cycle);
                writer.Write((int)e);
                writer.Write(value);
                writer.Write(elapsedMilliseconds);
                writer.Write(elapsedTicks);
            }

            // Passing true keeps the caller's stream open after this writer is disposed.
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    writer.Write((byte)1);
                    // record_length is an int, so this header field takes four bytes.
                    writer.Write(record_length);
                }
                writer.Write(record, 0, record_length);
            }
        }
    }
}
