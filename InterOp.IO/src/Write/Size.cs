/*
 * Returns the byte width BinaryWriter uses for int, long and double values.
 */
namespace InterOp.IO.Write
{
    public static class Size
    {

        public static int Of(int x)
        {
            return 4;
        }

        public static int Of(long x)
        {
            return 8;
        }

        public static int Of(double x)
        {
            return 8;
        }
    }
}
