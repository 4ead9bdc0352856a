/*
 * Keeps a list of per-base records and writes them through .NET's ISerializable mechanism, where
 * the record type and the outer container each name their own fields. On writing, GetObjectData
 * adds each field under a fixed string key; on reading, the special constructor walks every entry
 * in the SerializationInfo and assigns only the keys it recognises. A field whose key is absent
 * keeps the default set before the loop, and keys it does not recognise are skipped, so data with
 * fewer or extra entries still loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace ZalroLio
{
  [Serializable()]
  public class cSave : ISerializable
  {
    [Serializable()]
    public class BaseParams : ISerializable
    {
      public string Serial;
      public int IDNumber;
      public int ChannelNumber;
      public BASE BaseType;
      public byte[] DMSSID;

      public BaseParams() { }
      /// <summary>
      /// Stores the given array reference itself, not a copy, so later changes to the caller's
      /// array show through DMSSID.
      /// </summary>
      public BaseParams(string serial, int ID, int channel, BASE baseType, byte[] dMSSID)
      {
        Serial = serial;
        IDNumber = ID;
        ChannelNumber = channel;
        BaseType = baseType;
        DMSSID = dMSSID;
      }

      //Deserialization constructor.  
      public BaseParams(SerializationInfo info, StreamingContext ctxt)
      {
        //Get the values from info and assign them to the appropriate properties
        Serial = string.Empty;
        // These are the values left in place when the serialized data has no entry for a field.
        IDNumber = -1;
        ChannelNumber = -1;
        BaseType = BASE.UNKNOWN;
        DMSSID = null;
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while(enumerator.MoveNext())
        {
          SerializationEntry se = enumerator.Current;
          // The case labels have to match the keys written in GetObjectData exactly; a key renamed
          // on one side only leaves the field at its default on reading, with no error.
          switch (se.Name)
          {
            case "Serial":
              Serial = (String)info.GetValue(se.Name, typeof(String));
              break;
            case "IDNumber":
              IDNumber = (int)info.GetValue(se.Name, typeof(int));
              break;
            case "ChannelNumber":
              ChannelNumber = (int)info.GetValue(se.Name, typeof(int));
              break;
            case "BaseType":
              BaseType = (BASE)info.GetValue(se.Name, typeof(BASE));
              break;
            case "DMSSID":
              DMSSID = (byte[])info.GetValue(se.Name, typeof(byte[]));
              break;
          }
        }
      }

      //Serialization function.  
      public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
      {
        // all the params of this object should have their corresponding serialized names here
        info.AddValue("Serial", this.Serial);
        info.AddValue("IDNumber", this.IDNumber);
        info.AddValue("ChannelNumber", this.ChannelNumber);
        info.AddValue("BaseType", this.BaseType);
        info.AddValue("DMSSID", this.DMSSID);
      }

      public override string ToString()
      {
        StringBuilder list = new StringBuilder();
        list.Append("Serial='");
        list.Append(Serial);
        list.Append("', IDNumber='");
        list.Append(IDNumber);
        list.Append("', ChannelNumber='");
        list.Append(ChannelNumber);
        list.Append("', BaseType='");
        list.Append(BaseType);
        list.Append("', DMSSID='");
        // DMSSID bytes print as decimal numbers separated by single spaces, so {1, 20, 3} gives
        // DMSSID='1 20 3'; a null or empty array gives DMSSID=''.
        if (DMSSID != null)
        {
          for (int i = 0; i < DMSSID.Length; i++)
          {
            if (i > 0)
              list.Append(" ");
            list.Append(DMSSID[i]);
          }
        }
        list.Append("'");
        return list.ToString();
      }
    }

    public List<BaseParams> ListBaseParams;

    public cSave()
    {
      // Starts with an empty list rather than null, so records can be added to a new container at
      // once.
      ListBaseParams = new List<BaseParams>();
    }
    //Deserialization constructor.  
    public cSave(SerializationInfo info, StreamingContext ctxt)
    {
      //Get the values from info and assign them to the appropriate properties
      ListBaseParams = new List<BaseParams>();
      // The list is created before this loop, so data without a "ListBaseParams" entry still
      // yields an empty list rather than null.
      SerializationInfoEnumerator enumerator = info.GetEnumerator();
      while (enumerator.MoveNext())
      {
        SerializationEntry se = enumerator.Current;
        switch (se.Name)
        {
          case "ListBaseParams":
            // A matching entry replaces the empty list created above with the deserialized one.
            ListBaseParams = (List<BaseParams>)info.GetValue(se.Name, typeof(List<BaseParams>));
            break;
        }
      }
    }

    //Serialization function.  
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
      // all the params of this object should have their corresponding serialized names here
      info.AddValue("ListBaseParams", this.ListBaseParams);
    }

  }
}
