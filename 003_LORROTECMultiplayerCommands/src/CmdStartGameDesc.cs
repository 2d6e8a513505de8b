/*
 * Bundles the state a starting game needs: eight lists plus the last weapon unique id. WriteTo
 * writes the base command data, then each list through WriteList, then LastWeaponUID. ReadFrom
 * reads them back in the same order into the lists the constructor created. ToString prints each
 * list's count followed by every item's own text.
 */
using System.Collections.Generic;
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdStartGameDesc : CmdDesc
    {
        public List<RespawnData> PlayersRespawnData { get; set; }
        public List<WeaponInfo> WeaponsInfo { get; set; }
        public List<PotionInfo> PotionsInfo { get; set; }
        public List<ButtonInfo> ButtonsInfo { get; set; }
        public List<TrapInfo> TrapsInfo { get; set; }
        public List<BindInfo> BindedInfo { get; set; }
        public List<TrapVictimInfo> TrapsVictimsInfo { get; set; }
        public List<PlayerProgress> PlayerProgresses { get; set; }
        public uint LastWeaponUID { get; set; }

        /// <summary>
        /// Every list starts empty and non-null. This gives ReadList a target and lets ToString
        /// take Count on a fresh instance. Storing null through a setter would break both.
        /// </summary>
        public CmdStartGameDesc()
        {
            PlayersRespawnData = new List<RespawnData>();
            WeaponsInfo = new List<WeaponInfo>();
            PotionsInfo = new List<PotionInfo>();
            ButtonsInfo = new List<ButtonInfo>();
            TrapsInfo = new List<TrapInfo>();
            BindedInfo = new List<BindInfo>();
            TrapsVictimsInfo = new List<TrapVictimInfo>();
            PlayerProgresses = new List<PlayerProgress>();
        }

        public override void WriteTo(DataWriter writer)
        {
            // The order of the eight lists and the trailing uint is the wire layout. A new list
            // must be added at the same position here and in ReadFrom, or every later field is
            // misread.
            base.WriteTo(writer);
            writer.WriteList(PlayersRespawnData);
            writer.WriteList(WeaponsInfo);
            writer.WriteList(PotionsInfo);
            writer.WriteList(ButtonsInfo);
            writer.WriteList(TrapsInfo);
            writer.WriteList(BindedInfo);
            writer.WriteList(TrapsVictimsInfo);
            writer.WriteList(PlayerProgresses);
            writer.Write(LastWeaponUID);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            // ReadList is handed the list object each property currently holds, not a new one. A
            // list swapped in through a setter before reading is the one that receives the items.
            reader.ReadList(PlayersRespawnData);
            reader.ReadList(WeaponsInfo);
            reader.ReadList(PotionsInfo);
            reader.ReadList(ButtonsInfo);
            reader.ReadList(TrapsInfo);
            reader.ReadList(BindedInfo);
            reader.ReadList(TrapsVictimsInfo);
            reader.ReadList(PlayerProgresses);
            // ReadUInt32 matches the uint written last by WriteTo, so it must stay the final read.
            LastWeaponUID = reader.ReadUInt32();
        }

        /// <summary>
        /// Each section opens with a count line, then each item's own text. An empty list prints
        /// only its count line, for example "PotionsInfo count = 0".
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayersRespawnData count = ").Append(PlayersRespawnData.Count).AppendLine();
            foreach (var item in PlayersRespawnData)
            {
                item.ToString(sb);
            }
            sb.Append("WeaponsInfo count = ").Append(WeaponsInfo.Count).AppendLine();
            foreach (var item in WeaponsInfo)
            {
                item.ToString(sb);
            }
            sb.Append("PotionsInfo count = ").Append(PotionsInfo.Count).AppendLine();
            foreach (var item in PotionsInfo)
            {
                item.ToString(sb);
            }
            sb.Append("ButtonsInfo count = ").Append(ButtonsInfo.Count).AppendLine();
            foreach (var item in ButtonsInfo)
            {
                item.ToString(sb);
            }
            sb.Append("TrapsInfo count = ").Append(TrapsInfo.Count).AppendLine();
            foreach (var item in TrapsInfo)
            {
                item.ToString(sb);
            }
            sb.Append("BindedInfo count = ").Append(BindedInfo.Count).AppendLine();
            foreach (var item in BindedInfo)
            {
                item.ToString(sb);
            }
            sb.Append("TrapsVictimsInfo count = ").Append(TrapsVictimsInfo.Count).AppendLine();
            foreach (var item in TrapsVictimsInfo)
            {
                item.ToString(sb);
            }
            sb.Append("PlayerProgresses count = ").Append(PlayerProgresses.Count).AppendLine();
            foreach (var item in PlayerProgresses)
            {
                item.ToString(sb);
            }
            // The last line holds the uint. It prints as an unsigned number, so 0xFFFFFFFF shows
            // as 4294967295.
            sb.Append("LastWeaponUID = ").Append(LastWeaponUID).AppendLine();
            return sb;
        }
    }
}
