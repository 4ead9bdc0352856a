/*
 * Holds one set of settings as public fields with no logic: a mode, four float coefficients, plus
 * and minus limits, a deviation, two ranges, two mode values, and unsigned interval and delay
 * values.
 */
namespace ZalroLio
{
  public class StandAloneParams
  {
    public STANDALONE_MODE   standAloneMode;
    public float             probecoefficient_a;
    public float             probecoefficient_b;
    public float             probecoefficient_c;
    public float             probecoefficient_d;
    public int               limitplus;  
    public int               limitminus; 
    public int               masterdeviation;
    public RANGE_VALUES      rangeab;
    public RANGE_VALUES      rangecd;
    public INT_EXT__MODE     intextmode;
    public MEASURE_MODE      measuremode;
    public uint              interval;
    public uint              delay;    
  }
}
