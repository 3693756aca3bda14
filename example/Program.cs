/*
 * Builds a JyDoc from a load table and an unload table made in memory, writes three GIF curve
 * images and a JYC file into the folder named by the only argument, then builds a second JyDoc
 * from the JYC bytes and prints that copy's gather table and status. The second document sees only
 * what the file holds, so the printed output shows what survives the write and the read.
 */
using System;
using System.Data;
using System.IO;
using BelreRo;

namespace Example
{
    /// <summary>
    /// Makes a static-load test from a load and an unload table, writes its curves and JYC file
    /// into the folder given, then reads the file back and prints its gather table and status.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Builds a grade table with a leading int "时间" column, then one float column per load
        /// named "Q" plus its position, since Columns.Count is 1 when the first load is added. For
        /// example, loads {400, 0} give Q1 and Q2, captioned "400 (kN)" and "0 (kN)". Row i holds
        /// minutes[i], then settlements[i, j] for each load j. settlements needs minutes.Length
        /// rows and loads.Length columns, or the indexing throws.
        /// </summary>
        private static DataTable MakeTable(int[] minutes, float[] loads, float[,] settlements)
        {
            DataTable table = new DataTable();
            table.Columns.Add("时间", typeof(int));
            foreach (float load in loads)
            {
                table.Columns.Add("Q" + table.Columns.Count, typeof(float)).Caption = load + " (kN)";
            }
            for (int i = 0; i < minutes.Length; i++)
            {
                // Rows.Add with one value fills only the time column; the inner loop then sets
                // each load column.
                DataRow row = table.Rows.Add(minutes[i]);
                for (int j = 0; j < loads.Length; j++)
                {
                    row[j + 1] = settlements[i, j];
                }
            }
            return table;
        }

        private static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe OUTPUT_FOLDER");
                return;
            }
            Directory.CreateDirectory(args[0]);

            DataTable load = MakeTable(new[] { 0, 5, 15, 30, 60 }, new[] { 200f, 400f, 600f, 800f },
                new float[,] { { 0.3f, 1.6f, 3.2f, 5.4f }, { 0.6f, 1.9f, 3.6f, 6.0f }, { 0.8f, 2.1f, 3.9f, 6.5f },
                               { 0.9f, 2.3f, 4.1f, 6.9f }, { 1.0f, 2.4f, 4.3f, 7.2f } });
            DataTable unload = MakeTable(new[] { 0, 15, 30 }, new[] { 400f, 0f },
                new float[,] { { 6.8f, 4.9f }, { 6.6f, 4.4f }, { 6.5f, 4.1f } });
            JyDoc doc = new JyDoc(load, unload);

            File.WriteAllBytes(Path.Combine(args[0], "Q-s.gif"), doc.MakeQsImage());
            File.WriteAllBytes(Path.Combine(args[0], "s-lgt.gif"), doc.MakeSlgtImage());
            File.WriteAllBytes(Path.Combine(args[0], "s-lgQ.gif"), doc.MakeSlgQImage());
            string jycPath = Path.Combine(args[0], "P1.jyc");
            // The project and pile strings go into the file header; JobTests reads them back at
            // byte offsets 12 and 44.
            File.WriteAllBytes(jycPath, doc.MakeJycFile("Example", "P1"));

            JyDoc back = new JyDoc(File.ReadAllBytes(jycPath));
            DataTable gather = back.MakeGatherTable();
            foreach (DataColumn column in gather.Columns)
            {
                Console.Write("{0}\t", column.ColumnName);
            }
            Console.WriteLine();
            foreach (DataRow row in gather.Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
            JyFileStatus status = back.GetJyFileStatus();
            Console.WriteLine("RecordCount={0} MaxS={1} RealMaxLoad={2} IsUnLoad={3} IsUnLoadZero={4} IsNegativeS={5} IsFiveS={6} IsModifyData={7}",
                status.RecordCount, status.MaxS, status.RealMaxLoad, status.IsUnLoad, status.IsUnLoadZero,
                status.IsNegativeS, status.IsFiveS, status.IsModifyData);
        }
    }
}
