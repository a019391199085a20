/*
 * Holds one snapshot of Marker values for a fixed set of time windows and market figures, stamped
 * with coreTime, and turns it into a length-prefixed binary form and back. Serialize writes
 * coreTime as an Int64, then each Marker as an Int32 byte count followed by its own serialized
 * bytes, in a fixed field order. Deserialize reads in exactly that order, so both lists must
 * change together. price2SecAgo and IsInitialized are left out of the binary form. Errors in
 * either direction are logged and returned as null or false, not thrown.
 */
using System;
using System.IO;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Network
{
    public class MarkerData : IMTSerializable, IExchangeTimestamp
    {
        public long   coreTime;
        public Marker sec5;
        public Marker sec10;
        public Marker sec15;
        public Marker sec20;
        public Marker sec25;
        public Marker sec30;
        public Marker sec35;
        public Marker sec40;
        public Marker sec45;
        public Marker sec50;
        public Marker sec55;
        public Marker min1;
        public Marker min3;
        public Marker min5;
        public Marker min15;
        public Marker min30;
        public Marker min60;
        public Marker high60Min;
        public Marker h24;
        public Marker quoteVolume24h;
        public Marker tickerPrice;
        public Marker markPrice;
        public Marker nextFunding;
        public Marker lastFunding;
        
        /// <summary>
        /// Not written to JSON or to the binary form, so only the copy constructor carries it
        /// across.
        /// </summary>
        [JsonIgnore]
        public Marker price2SecAgo;
        
        /// <summary>
        /// Neither the copy constructor nor Deserialize sets this flag, so a copied or freshly read
        /// instance reports false until a caller sets it.
        /// </summary>
        private bool _isInitialized = false;
        public bool IsInitialized
        {
            get => _isInitialized;
            set => _isInitialized = value;
        }

        /// <summary>
        /// Gives IExchangeTimestamp the value of coreTime; JsonIgnore keeps the same number from
        /// being written twice in JSON.
        /// </summary>
        [JsonIgnore] public long EventTimestampMillies => coreTime;

        public MarkerData()
        {
        }

        /// <summary>
        /// Deep copy: each Marker is rebuilt through the Marker copy constructor rather than
        /// shared. A null source leaves every field at its default. lastFunding and price2SecAgo
        /// stay null when the source's are null.
        /// </summary>
        public MarkerData(MarkerData other)
        {
            if (other == null) return;
            coreTime = other.coreTime;
            sec5  = new Marker(other.sec5);
            sec10 = new Marker(other.sec10);
            sec15 = new Marker(other.sec15);
            sec20 = new Marker(other.sec20);
            sec25 = new Marker(other.sec25);
            sec30 = new Marker(other.sec30);
            sec35 = new Marker(other.sec35);
            sec40 = new Marker(other.sec40);
            sec45 = new Marker(other.sec45);
            sec50 = new Marker(other.sec50);
            sec55 = new Marker(other.sec55);
            min1  = new Marker(other.min1);
            min3  = new Marker(other.min3);
            min5  = new Marker(other.min5);
            min15 = new Marker(other.min15);
            min30 = new Marker(other.min30);
            min60 = new Marker(other.min60);
            high60Min = new Marker(other.high60Min);
            h24         = new Marker(other.h24);                 
            quoteVolume24h = new Marker(other.quoteVolume24h);          
            tickerPrice = new Marker(other.tickerPrice);         
            markPrice   = new Marker(other.markPrice);           
            nextFunding = new Marker(other.nextFunding);         
            lastFunding = other.lastFunding == null ? null : new Marker(other.lastFunding);
            price2SecAgo = other.price2SecAgo == null ? null : new Marker(other.price2SecAgo);
        }


        /// <summary>
        /// The length prefix tells the reader where this marker's bytes end. For example, a marker
        /// that serializes to 40 bytes is written as the Int32 40 (4 bytes) followed by those 40
        /// bytes.
        /// </summary>
        private void AddToBinaryWriter(BinaryWriter memWriter, Marker data)
        {
            byte[] serialized = data.Serialize();
            memWriter.Write(serialized.Length);
            memWriter.Write(serialized);
        }

        /// <summary>
        /// Reads the Int32 count, then that many bytes, and builds a new Marker from them. This
        /// mirrors AddToBinaryWriter.
        /// </summary>
        private Marker ReadFromBinaryReader(BinaryReader dataReader)
        {
            int length = dataReader.ReadInt32();
            byte[] bytes = dataReader.ReadBytes(length);
            Marker marker = new Marker();
            marker.Deserialize(bytes);
            return marker;
        }

        /// <summary>
        /// A null Marker field throws inside AddToBinaryWriter when its Serialize is called. That
        /// exception is caught below, so the whole result becomes null.
        /// </summary>
        public byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    memWriter.Write(coreTime);
                    AddToBinaryWriter(memWriter, sec5);
                    AddToBinaryWriter(memWriter, sec10);
                    AddToBinaryWriter(memWriter, sec15);
                    AddToBinaryWriter(memWriter, sec20);
                    AddToBinaryWriter(memWriter, sec25);
                    AddToBinaryWriter(memWriter, sec30);
                    AddToBinaryWriter(memWriter, sec35);
                    AddToBinaryWriter(memWriter, sec40);
                    AddToBinaryWriter(memWriter, sec45);
                    AddToBinaryWriter(memWriter, sec50);
                    AddToBinaryWriter(memWriter, sec55);
                    AddToBinaryWriter(memWriter, min1);
                    AddToBinaryWriter(memWriter, min3);
                    AddToBinaryWriter(memWriter, min5);
                    AddToBinaryWriter(memWriter, min15);
                    AddToBinaryWriter(memWriter, min30);
                    AddToBinaryWriter(memWriter, min60);
                    AddToBinaryWriter(memWriter, high60Min);
                    AddToBinaryWriter(memWriter, h24);
                    AddToBinaryWriter(memWriter, quoteVolume24h);
                    AddToBinaryWriter(memWriter, tickerPrice);
                    AddToBinaryWriter(memWriter, markPrice);
                    AddToBinaryWriter(memWriter, nextFunding);
                    AddToBinaryWriter(memWriter, lastFunding);

                    // Pushes any bytes still buffered in the writer into the MemoryStream before
                    // ToArray copies them out.
                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    MTLogger.Error(exception, exception.Message);
                    return null;
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Returns true only when every field was read. If the data is too short, a read throws,
        /// the error is logged, and false is returned. Fields read before the failure keep their
        /// new values, so the object can be left partly updated. Bytes after lastFunding are
        /// ignored.
        /// </summary>
        public bool Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    // The order here must match Serialize exactly: an 8-byte coreTime first, then
                    // the markers in the same field order.
                    coreTime = dataReader.ReadInt64();
                    
                    sec5  = ReadFromBinaryReader(dataReader);
                    sec10 = ReadFromBinaryReader(dataReader);
                    sec15 = ReadFromBinaryReader(dataReader);
                    sec20 = ReadFromBinaryReader(dataReader);
                    sec25 = ReadFromBinaryReader(dataReader);
                    sec30 = ReadFromBinaryReader(dataReader);
                    sec35 = ReadFromBinaryReader(dataReader);
                    sec40 = ReadFromBinaryReader(dataReader);
                    sec45 = ReadFromBinaryReader(dataReader);
                    sec50 = ReadFromBinaryReader(dataReader);
                    sec55 = ReadFromBinaryReader(dataReader);
                    min1  = ReadFromBinaryReader(dataReader);
                    min3  = ReadFromBinaryReader(dataReader);
                    min5  = ReadFromBinaryReader(dataReader);
                    min15 = ReadFromBinaryReader(dataReader);
                    min30 = ReadFromBinaryReader(dataReader);
                    min60 = ReadFromBinaryReader(dataReader);
                    high60Min = ReadFromBinaryReader(dataReader);
                    h24         = ReadFromBinaryReader(dataReader);   
                    quoteVolume24h =  ReadFromBinaryReader(dataReader);
                    tickerPrice = ReadFromBinaryReader(dataReader);      
                    markPrice   = ReadFromBinaryReader(dataReader);        
                    nextFunding = ReadFromBinaryReader(dataReader);     
                    // lastFunding is the last item Serialize writes, so reading stops here.
                    lastFunding = ReadFromBinaryReader(dataReader);
                }
                catch (Exception e)
                {
                    MTLogger.Error(e, e.Message);
                    return false;
                }
            }

            return true;
        }
    }
}
