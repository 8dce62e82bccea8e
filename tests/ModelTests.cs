using Xunit;

public class ModelTests
{
    [Fact]
    public void TU3DBase_from_vertex_and_colour_arrays_gives_a_colour_per_triangle_of_a_strip()
    {
        // A strip of four vertices is two triangles; a row of three is one.
        float[][] ve = { new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0 }, new float[] { 0, 0, 1, 1, 0, 1, 0, 1, 1 } };
        TU3DBase t = new TU3DBase(ve, new int[] { 0x112233, 0x445566 }, 1);
        Assert.Equal(new int[] { 0x112233, 0x112233 }, t.addColorArray(new int[0], 0, 0, 1));
        Assert.Equal(new int[] { 0x445566 }, t.addColorArray(new int[0], 1, 3, 1));
        Assert.Equal(new int[0], t.addColorArray(new int[0], 1, 4, 1));
    }
}
