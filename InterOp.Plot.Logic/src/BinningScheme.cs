/*
 * Holds a list of BinMappings, each tying an OriginalQscore to a bin's left x value and width;
 * NumberBins is the list's count rather than a stored value.
 */
using System.Collections.Generic;

public class BinningScheme
{
    public int NumberBins
    {
        get { return Mappings.Count; }
    }
        
    public List<BinMappings> Mappings { get; set; }

    public BinningScheme()
    {
        this.Mappings = new List<BinMappings>();
    }
}

public class BinMappings
{
    public int OriginalQscore { get; set; }
    public int LeftXValue { get; set; }
    public int Width { get; set; }

    public BinMappings(int originalQscore, int leftXVal, int width)
    {
        this.OriginalQscore = originalQscore;
        this.LeftXValue = leftXVal;
        this.Width = width;
    }
}
