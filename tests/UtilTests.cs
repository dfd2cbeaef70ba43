/*
 * Checks Util's copies between zero-based and 1-based arrays. Lengths, values and bounds survive
 * each direction, null strings turn into empty ones over a round trip, and a null source gives
 * null.
 */
using System;
using DRASAREN.Interop;
using Xunit;

public class UtilTests
{
    [Fact]
    public void OneBasedCopyKeepsLengthAndValues()
    {
        Array a = Util.CreateOneBasedArray(new int[] { 5, 6, 7 }, typeof(int));
        Assert.Equal(1, a.GetLowerBound(0));
        Assert.Equal(3, a.GetUpperBound(0));
        Assert.Equal(new object[] { 5, 6, 7 }, new object[] { a.GetValue(1), a.GetValue(2), a.GetValue(3) });
        // The overload taking a type and a length also creates a 1-based array.
        Assert.Equal(1, Util.CreateOneBasedArray(typeof(short), 2).GetLowerBound(0));
    }

    [Fact]
    public void ZeroBasedCopyReadsFromTheSourcesLowerBound()
    {
        Array a = Array.CreateInstance(typeof(int), new int[] { 2 }, new int[] { 1 });
        a.SetValue(10, 1);
        a.SetValue(11, 2);
        // The source starts at index 1, so the copy must read from its lower bound to get both
        // values.
        Assert.Equal(new int[] { 10, 11 }, (int[])Util.CreateZeroBasedArray(a, typeof(int)));
    }

    [Fact]
    public void NullStringsBecomeEmpty()
    {
        Array a = Util.CreateOneBasedArray(new string[] { "x", null }, typeof(string));
        Assert.Equal(new string[] { "x", "" }, (string[])Util.CreateZeroBasedArray(a, typeof(string)));
    }

    [Fact]
    public void NullInGivesNullOut()
    {
        Assert.Null(Util.CreateOneBasedArray(null, typeof(int)));
        Assert.Null(Util.CreateZeroBasedArray(null, typeof(int)));
    }
}
