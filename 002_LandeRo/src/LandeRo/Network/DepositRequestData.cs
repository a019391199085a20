/*
 * Carries a deposit request and its reply as one binary message: command, exchange, coin, network,
 * two QR images, the coin list, the networks and the address. Serialize writes the fixed fields
 * first, then each optional part as a count or length followed by its data, and Deserialize must
 * read them back in exactly that order. Nested DepositNetworkData and DepositAddressData objects
 * serialize themselves and are embedded as length-prefixed blocks, so an entry that fails to parse
 * can be skipped without losing position in the stream. Errors are logged and become null or
 * false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace LandeRo.Network
{
    public class DepositRequestData : NetworkData
    {
        public DepositRequestCommand requestCommand;
        public ExchangeType exchangeType;
        public string coin;
        public string network;
        public int qrCodeSize;
        public byte[] qrCode;
        public List<string> depositCoins;
        public List<DepositNetworkData> networks;
        public DepositAddressData address;
        public int tagQrCodeSize;
        public byte[] tagQrCode;

        public override byte[] Serialize()
        {
            using (MemoryStream mStream = new())
            {
                using (BinaryWriter writer = new(mStream))
                {
                    try
                    {
                        // Both enums are cast to one byte each and cast back from a byte on read,
                        // so only values 0 to 255 survive the round trip.
                        writer.Write((byte)requestCommand);
                        writer.Write((byte)exchangeType);
                        writer.Write(coin ?? "");
                        writer.Write(network ?? "");

                        // QR код
                        writer.Write(qrCodeSize);
                        // The size is always written, but the image bytes are written only when
                        // the size is positive and the array exists. The reader takes qrCodeSize *
                        // qrCodeSize bytes, so qrCode is expected to hold a square of that side;
                        // for example, 25 means 625 bytes.
                        if (qrCodeSize > 0 && qrCode != null)
                        {
                            writer.Write(qrCode);
                        }

                        // Монеты для депозита
                        int coinListLen = depositCoins?.Count ?? 0;
                        // A null list is written as a count of 0, so the reader sees it the same
                        // as an empty list.
                        writer.Write(coinListLen);
                        if (coinListLen > 0 && depositCoins != null)
                        {
                            foreach (string coin in depositCoins)
                            {
                                writer.Write(coin ?? "");
                            }
                        }

                        // Сети
                        int networkListLen = networks?.Count ?? 0;
                        writer.Write(networkListLen);
                        if (networkListLen > 0 && networks != null)
                        {
                            foreach (DepositNetworkData network in networks)
                            {
                                // Each network becomes its own byte block preceded by its length,
                                // so the reader can hand exactly that slice to
                                // DepositNetworkData.Deserialize.
                                byte[] networkData = network.Serialize();
                                int networkDataLen = networkData.Length;
                                writer.Write(networkDataLen);
                                writer.Write(networkData);
                            }
                        }

                        // Адрес
                        if (address == null)
                        {
                            // A zero length marks "no address". Deserialize only parses when the
                            // length is greater than 0.
                            int addressLen = 0;
                            writer.Write(addressLen);
                        }
                        else
                        {
                            var addressData = address.Serialize();
                            int addressDataLen = addressData.Length;
                            writer.Write(addressDataLen);
                            writer.Write(addressData);
                        }

                        // The tag QR image uses the same layout as the main QR image: the size
                        // always, and the bytes only when present.
                        writer.Write(tagQrCodeSize);
                        if (tagQrCodeSize > 0 && tagQrCode != null)
                        {
                            writer.Write(tagQrCode);
                        }

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                        return null;
                    }
                }

                // The writer's using block has already closed the stream, but MemoryStream.ToArray
                // still returns the written bytes after closing.
                return mStream.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream mStream = new(data))
            {
                using (BinaryReader reader = new(mStream))
                {
                    try
                    {
                        requestCommand = (DepositRequestCommand)reader.ReadByte();
                        exchangeType = (ExchangeType)reader.ReadByte();
                        coin = reader.ReadString();
                        network = reader.ReadString();

                        // QR код
                        qrCodeSize = reader.ReadInt32();
                        // When the size is 0 or negative, nothing is read and qrCode keeps
                        // whatever it held before.
                        if (qrCodeSize > 0)
                        {
                            qrCode = reader.ReadBytes(qrCodeSize * qrCodeSize);
                        }

                        // Монеты для депозита
                        int coinListLen = reader.ReadInt32();
                        // With a count of 0 the list is not replaced. Otherwise, empty entries are
                        // dropped and the rest are lowercased; for example, "BTC", "" and "Eth"
                        // become ["btc", "eth"].
                        if (coinListLen > 0)
                        {
                            depositCoins = new List<string>();
                            for (int i = 0; i < coinListLen; i++)
                            {
                                var deposit = reader.ReadString();
                                if (!string.IsNullOrEmpty(deposit))
                                {
                                    depositCoins.Add(deposit.ToLower());
                                }
                            }
                        }

                        // Сети
                        int networkListLen = reader.ReadInt32();
                        if (networkListLen > 0)
                        {
                            networks = new List<DepositNetworkData>();
                            for (int i = 0; i < networkListLen; i++)
                            {
                                // The length is read first, so the whole block is consumed even
                                // when its content fails to parse. An entry that fails to parse is
                                // left out of networks.
                                var networkDataLen = reader.ReadInt32();
                                var networkData = reader.ReadBytes(networkDataLen);

                                DepositNetworkData deposit = new();
                                if (deposit.Deserialize(networkData))
                                {
                                    networks.Add(deposit);
                                }
                            }
                        }

                        // Адрес
                        var addressLen = reader.ReadInt32();
                        if (addressLen > 0)
                        {
                            // The local named address holds raw bytes, so the field is reached
                            // through this.address. It is assigned only when the nested data
                            // parses.
                            var address = reader.ReadBytes(addressLen);
                            DepositAddressData addressData = new();
                            if (addressData.Deserialize(address))
                            {
                                this.address = addressData;
                            }
                        }

                        tagQrCodeSize = reader.ReadInt32();
                        if (tagQrCodeSize > 0)
                        {
                            // This is read as a square, like the main QR image: tagQrCodeSize 10
                            // reads 100 bytes.
                            this.tagQrCode = reader.ReadBytes(tagQrCodeSize * tagQrCodeSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reading past the end of the data lands here. Fields read before the
                        // failure keep their new values.
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);                        
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
