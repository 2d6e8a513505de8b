/*
 * Defines the base for connection packets. Each packet is written as an Int32 type code followed
 * by any fields a subclass adds in Pack, and ReadData reads them back in the same order. GetPacket
 * and ReadPacket share one cached instance per packet class, so a packet filled in or read is the
 * same object the next caller gets. ReadPacket returns null and logs an error when the data is
 * shorter than the header, carries another type code, or ends before all fields are read.
 */
using System;
using System.Collections.Generic;
using SM_Core;
using UnityEngine;
using System.IO;
using IBinaryData = SM_Core.IBinaryData;

namespace ChordPackets
{
    public class ChordPacket
    {
        public const string ChordType = "ChordPacket";

        public ChordPacket(Type type)
        {
            PacketType = type;
        }

        /// <summary>
        /// Find-host codes start at 0 (CHFFindHost 0, CHFHost 1, CHFNotHost 2) and connect codes at
        /// 100, so CNCAllowConnect is 101 and CNCDisconnect 103.
        /// </summary>
        public enum Type
        {
            //--------FIND HOST--------
            CHFFindHost,
            CHFHost,
            CHFNotHost,

            //--------CONNECT----------
            CNCConnect = 100,
            CNCAllowConnect,
            CNCDenyConnect,
            CNCDisconnect
        }

        public Type PacketType { get; private set; }

        private static Dictionary<System.Type, ChordPacket> m_packetsHash = new Dictionary<System.Type, ChordPacket>();

        /// <summary>
        /// Reads only the first four bytes. Shorter data throws EndOfStreamException, so callers
        /// check the length first.
        /// </summary>
        public static Type GetDataType(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            return (Type)reader.ReadInt32();
        } 

        public virtual byte[] GetBytes()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Pack writes the type header first, so every packet's bytes start with the code that
            // GetDataType reads.
            Pack(writer);
            return stream.ToArray();
        }

        /// <summary>
        /// Creates the instance on first use and reuses it afterwards. Callers that set fields
        /// change the object every later caller receives.
        /// </summary>
        public static T GetPacket<T>() where T : ChordPacket, new()
        {
            T packet;
            System.Type packetType = typeof (T);
            if (m_packetsHash.ContainsKey(packetType))
            {
                packet = (T) m_packetsHash[packetType];
            }
            else
            {
                packet = new T();
                m_packetsHash.Add(packetType, packet);
            }
            return packet;
        }

        public static T ReadPacket<T>(byte[] data) where T : ChordPacket, new()
        {
            T packet;
            System.Type packetType = typeof(T);
            if (m_packetsHash.ContainsKey(packetType))
            {
                packet = (T)m_packetsHash[packetType];
            }
            else
            {
                packet = new T();
                // The cache is filled even when the data is then rejected below.
                m_packetsHash.Add(packetType, packet);
            }

            if (data == null || data.Length < sizeof(int))
            {
                Debug.LogError("Can't read " + typeof (T).Name + " packet because data is too short");
                return null;
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            Type packetTypeInData = (Type)reader.ReadInt32();
            if (packetTypeInData != packet.PacketType)
            {
                Debug.LogError("Can't read " + typeof (T).Name + " packet because packet type is " + packetTypeInData);
                return null;
            }

            try
            {
                // A subclass whose fields run past the end of the data throws
                // EndOfStreamException, which is turned into a null result here.
                packet.ReadData(reader);
            }
            catch (EndOfStreamException)
            {
                Debug.LogError("Can't read " + typeof (T).Name + " packet because data is too short");
                return null;
            }
            return packet;
        }

        protected virtual void Pack(BinaryWriter dataWriter)
        {
            dataWriter.Write((int)PacketType);
        }

        protected virtual void ReadData(BinaryReader reader)
        {
        }

        /// <summary>
        /// Checks the data's type code against this instance's own type. Data shorter than four
        /// bytes throws here too.
        /// </summary>
        protected bool CheckDataType(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            Type packetTypeInData = (Type)reader.ReadInt32();
            if (packetTypeInData != PacketType)
            {
                Debug.LogError("Can't read " + PacketType + " packet because packet type is " + packetTypeInData);
                return false;
            }
            return true;
        }
    }
}
