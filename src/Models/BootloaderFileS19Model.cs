/*
 * Reads an S19 text file into records, dropping lines that start with S0, and splits each
 * remaining line's characters into chunks of up to 8 bytes.
 */
namespace SyneZo.Agreement.Models
{
    [Obsolete("该类已过时，请使用新的 Bootloader 类库")]
    public class BootloaderFileS19Model
    {
        public List<S19LineRecord> Records { get; set; } = new List<S19LineRecord>();

        public void LoadFile(string filePath)
        {
            // A missing file is reported on the console and leaves Records unchanged; repeated
            // calls append to the existing list.
            if (!File.Exists(filePath))
            {
                Console.WriteLine("文件不存在: " + filePath);
                return;
            }

            // 跳过文件头
            List<string> Lines = File.ReadAllLines(filePath).ToList();
            Lines.RemoveAll(line => line.StartsWith("S0"));

            foreach (var line in Lines)
            {
                this.Records.Add(new S19LineRecord(line));
            }
        }
    }

    public class S19LineRecord
    {
        public string LineString { get; set; }
        public List<byte> Data_S19 { get; set; }
        public List<byte[]> Data_Can { get; set; }

        public S19LineRecord(string lineString)
        {
            LineString = lineString;
            Data_S19 = new List<byte>();
            foreach (var s in lineString)
            {
                // Each character becomes its own byte; hex pairs are not decoded.
                Data_S19.Add((byte)s);
            }

            Data_Can = new List<byte[]>();
            // A 21-character line gives chunks of 8, 8 and 5 bytes.
            for (int i = 0; i < Data_S19.Count; i += 8)
            {
                var DataItem = Data_S19.Skip(i).Take(8).ToArray();
                Data_Can.Add(DataItem);
            }
        }
    }
}
