/*
 * Turns a friend room's scene, room id, key and key length into a "gd_"-prefixed,
 * underscore-separated string and parses it back. The last field written is LocalStorage.Uin,
 * which parsing stores in Uin.
 */
using System;

public class FriendRoomInfoT
{
    public uint Uin { get; set; }
    public uint SceneId { get; set; }
    public string RoomId { get; set; }

    public byte[] RoomKey { get; set; }
    public short RoomKeyLength { get; set; }

    private static string ToBase64String(byte[] val)
    {
        var str = Convert.ToBase64String(val);
        // Standard Base64 never contains '-' or '*', so FromBase64String can undo this swap
        // exactly.
        return str.Replace('/', '-').Replace('+', '*');
    }

    private static byte[] FromBase64String(string str)
    {
        return Convert.FromBase64String(str.Replace('-', '/').Replace('*', '+'));
    }

    public override string ToString()
    {
        return string.Format("gd_{0}_{1}_{2}_{3}_{4}", SceneId, RoomId, 
            ToBase64String(RoomKey), RoomKeyLength, LocalStorage.Uin);
    }

    public static FriendRoomInfoT FromString(string data)
    {
        string[] parts = data.Split('_');
        // Exactly six fields are required, so a RoomId that contains '_' also fails; the leading
        // "gd" field is not checked.
        if (parts.Length != 6)
        {
            Logger.Log("Error: not enough arguments.");
            return null;
        }
        return new FriendRoomInfoT()
        {
            SceneId = uint.Parse(parts[1]),
            RoomId = parts[2],
            RoomKey = FromBase64String(parts[3]),
            RoomKeyLength = short.Parse(parts[4]),
            Uin = uint.Parse(parts[5]),
        };
    }
}
