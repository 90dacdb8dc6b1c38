// The server stand-in's battle planning: what the battle server deals for a stage, read from the master tables
// the patch server serves (stagelvs: one row per wave, stageId * 100 + wave; enemypops: one row per put of a
// wave, (stageId * 100 + wave) * 100 + pop). The enemy of a pop is its first candidate (no lottery), each coin
// of a wave is a small one.
using System.Collections.Generic;
using System.IO;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        public static Dictionary<string, object> PlanStage(int stageId)
        {
            Dictionary<string, Dictionary<string, string>> lvs = Table("stagelvs"), pops = Table("enemypops");
            var exp = new List<int>(); var price = new List<int>(); var coins = new List<object>();
            var pay = new List<int>(); var popInfos = new List<object>(); var missions = new List<int>();
            for (int wave = 1; ; wave++)
            {
                Dictionary<string, string> row;
                int lvId = stageId * 100 + wave;
                if (!lvs.TryGetValue(lvId.ToString(), out row)) break;
                exp.Add(0);
                price.Add(Cell(row, "stage_coin_price"));
                var pops1 = new List<int>();
                for (int i = 0; i < Cell(row, "stage_coin_num"); i++) pops1.Add(1);
                coins.Add(pops1);
                pay.Add(Cell(row, "pay_ticket_num"));
                if (wave == 1) missions = new List<int> { Cell(row, "mission_01"), Cell(row, "mission_02"), Cell(row, "mission_03") };
                var puts = new List<object>();
                for (int pop = 1; pop <= 10; pop++)
                {
                    Dictionary<string, string> put;
                    if (!pops.TryGetValue((lvId * 100 + pop).ToString(), out put)) continue;
                    // pop_id is the slot of the wave's pops (the stage's put popID - 1)
                    puts.Add(R("pop_id", pop - 1, "enemy_id", Cell(put, "enemy_id_01")));
                }
                popInfos.Add(puts);
            }
            return R("stage_exp", exp, "coin_price", price, "coin_pops", coins, "pay_ticket_num", pay,
                "missions", missions, "mission_values", new List<int> { 0, 0, 0 }, "enemy_popinfos", popInfos);
        }

        /// <summary>A master table by its first column.</summary>
        static Dictionary<string, Dictionary<string, string>> Table(string name)
        {
            var rows = new Dictionary<string, Dictionary<string, string>>();
            string file = PatchFiles.Root == null ? null : Path.Combine(PatchFiles.Root, name + ".csv");
            if (file == null || !File.Exists(file)) return rows;
            string[] lines = File.ReadAllLines(file);
            if (lines.Length == 0) return rows;
            string[] head = lines[0].Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                var row = new Dictionary<string, string>();
                for (int c = 0; c < head.Length && c < cells.Length; c++) row[head[c]] = cells[c];
                if (cells.Length > 0 && cells[0].Length > 0) rows[cells[0]] = row;
            }
            return rows;
        }

        static int Cell(Dictionary<string, string> row, string column)
        {
            string text;
            int value;
            return row.TryGetValue(column, out text) && int.TryParse(text, out value) ? value : 0;
        }
    }
}
