// Rebuilds the configuration data set: every table of ConfigData.json becomes <Table>.bin, a protobuf
// List<Conf<Table>> written with the game's own Conf classes, and CharacterFilter becomes
// CharacterFilter.mask, the 8192-byte bitmap of the characters allowed in names. Then the download root
// beside the folder gets MD5List.txt (the client version, then each data file's path, MD5 and size) and
// MD5ForMD5List.txt (the MD5 of MD5List.txt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Config;

namespace ConfigDataBuilder
{
    public static class Program
    {
        // Tables keyed by an enum: their PrimaryKey may be written as the enum member's name.
        private static readonly Dictionary<string, Type> KeyEnums = new Dictionary<string, Type>
        {
            { "ConfigableConst", typeof(ConfigableConstId) },
            { "MainSceneUIFunctionLevelRequirement", typeof(UIFunctionType) },
            { "CardProfessionInfo", typeof(ProfessionType) },
            { "ProfessionSkillBall", typeof(ProfessionType) },
            { "PropertiesNameInfo", typeof(PropertiesId) },
            { "DailyTaskInfo", typeof(DailyTaskType) },
        };

        public static int Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.Combine("src", "Data", "ConfigData");
            JObject root = JObject.Parse(File.ReadAllText(Path.Combine(dir, "ConfigData.json")));
            foreach (JProperty table in root.Properties())
            {
                if (table.Name == "CharacterFilter")
                {
                    File.WriteAllBytes(Path.Combine(dir, "CharacterFilter.mask"), BuildMask((JArray)table.Value));
                    continue;
                }
                Type rowType = typeof(ConfCardInfo).Assembly.GetType("Quaterex.ProjectM.Config.Conf" + table.Name, true);
                IList rows = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rowType));
                foreach (JObject row in table.Value)
                {
                    Type keyEnum;
                    if (row["PrimaryKey"] != null && row["PrimaryKey"].Type == JTokenType.String && KeyEnums.TryGetValue(table.Name, out keyEnum))
                    {
                        row["PrimaryKey"] = (int)Enum.Parse(keyEnum, (string)row["PrimaryKey"]);
                    }
                    rows.Add(row.ToObject(rowType));
                }
                using (FileStream file = File.Create(Path.Combine(dir, table.Name + ".bin")))
                {
                    ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(file, rows);
                }
            }
            WriteMD5List(dir);
            return 0;
        }

        private static void WriteMD5List(string dir)
        {
            string root = Path.GetDirectoryName(Path.GetFullPath(dir));
            string version = (string)JObject.Parse(File.ReadAllText(Path.Combine(root, "Preferences.json")))["ClientVersion"];
            var list = new StringBuilder("version " + version + " 1\n");
            foreach (string file in Directory.GetFiles(dir).Where(f => !f.EndsWith(".json")).OrderBy(f => f, StringComparer.Ordinal))
            {
                byte[] data = File.ReadAllBytes(file);
                list.Append("ConfigData/" + Path.GetFileName(file) + " " + Quaterex.ProjectM.MD5.getMd5String(data) + " " + data.Length + "\n");
            }
            File.WriteAllText(Path.Combine(root, "MD5List.txt"), list.ToString());
            File.WriteAllText(Path.Combine(root, "MD5ForMD5List.txt"), Quaterex.ProjectM.MD5.getMd5String(Encoding.UTF8.GetBytes(list.ToString())));
        }

        // Each entry is a range "first-last" of allowed characters (or one character): bit c%8 of byte c/8.
        private static byte[] BuildMask(JArray ranges)
        {
            byte[] mask = new byte[8192];
            foreach (JToken range in ranges)
            {
                string s = (string)range;
                char first = s[0];
                char last = s.Length == 3 && s[1] == '-' ? s[2] : s[0];
                for (int c = first; c <= last; c++)
                {
                    mask[c / 8] |= (byte)(1 << (c % 8));
                }
            }
            return mask;
        }
    }
}
