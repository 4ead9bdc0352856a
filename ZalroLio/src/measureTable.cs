/*
 * Holds measurement rows in memory: each TableRow carries a numeric and a text timestamp plus a
 * list of BaseInTable entries, and each BaseInTable pairs a list of slots with a list of value
 * strings by position. Both types render themselves as text, and TableRow.DeepCopy gives an
 * independent copy built on BaseInTable's copy constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalroLio
{
  /// <summary>
  /// representation of a set of measurements onto Row/BaseInTable/Slot stuff
  /// </summary>
  public class MeasureTable
  {
    public MeasureTable()
    {
    }

    public class TableRow
    {
      public uint timeStamp;
      public string timeStampEXA;
      
      public List<BaseInTable> baseInTable = new List<BaseInTable>();

      /// <summary>
      /// Builds new lists for the row and for every base entry, so adding to or changing the copy's
      /// lists leaves the original untouched; the strings are shared, which is harmless because
      /// strings are immutable.
      /// </summary>
      public TableRow DeepCopy()
      {
        TableRow copy = new TableRow();
        copy.timeStamp = this.timeStamp;
        copy.timeStampEXA = this.timeStampEXA;
        copy.baseInTable = new List<BaseInTable>();
        foreach (BaseInTable b in this.baseInTable)
          copy.baseInTable.Add(new BaseInTable(b));
        return copy;
      }

      public override string ToString()
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("tableRow {timeStamp=>");
        sb.Append(this.timeStamp);
        sb.Append(", timeStampEXA=>");
        sb.Append(this.timeStampEXA);
        sb.Append(", {");
        for (int i = 0; i < this.baseInTable.Count; i++)
        {
          if (i > 0)
            sb.Append(", ");
          sb.Append(this.baseInTable[i]);
        }
        sb.Append("}}");
        return sb.ToString();
      }
    }

    public class BaseInTable
    {
      public string serial;
      public string index;
      /// <summary>
      /// slots[i] and values[i] belong together; ToString reads values[i] for every slot, so values
      /// must be at least as long as slots or it throws ArgumentOutOfRangeException.
      /// </summary>
      public List<SLOTS> slots = new List<SLOTS>();
      public List<string> values = new List<string>();

      public BaseInTable() { }

      public BaseInTable(BaseInTable source)
      {
        this.serial = source.serial;
        this.index = source.index;
        // Copies the list contents into new lists, so the two instances can be edited separately.
        this.slots = new List<SLOTS>(source.slots);
        this.values = new List<string>(source.values);
      }

      public override string ToString()
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("baseInTable {serial=>");
        sb.Append(this.serial);
        sb.Append(", index=>");
        sb.Append(this.index);
        for (int i=0; i<this.slots.Count; i++)
        {
          sb.Append(", ");
          sb.Append(this.slots[i]);
          sb.Append("=>");
          sb.Append(this.values[i]);
        }
        sb.Append("}");
        return sb.ToString();
      }

    }

  }
}
