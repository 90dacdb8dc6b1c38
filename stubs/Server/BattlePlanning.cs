// The server stand-in's battle planning: what the battle server deals for a stage, read from the master tables
// the patch server serves (stagelvs: one row per wave, stageId * 100 + wave, with its experience; enemypops: one
// row per put of a wave, (stageId * 100 + wave) * 100 + pop). The enemy of a pop is its first candidate (no
// lottery), each coin of a wave is a small one. An enemy's drops are drawn from enemydrops by the rank's weights
// (its hp drops, then its death drops); a chest's item from stagedrops (stageId * 100 + 1, 2, 3: wood, silver,
// gold) and dropgroups. A drop id is kind * 10000000 + item, the kinds of NorvaLix.DropItemType. The account keeps
// the plan; a won battle's result grants what it dealt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        public static Dictionary<string, object> PlanStage(int stageId, int rank)
        {
            Dictionary<string, Dictionary<string, string>> lvs = Table("stagelvs"), pops = Table("enemypops"), drops = Table("enemydrops");
            var exp = new List<int>(); var price = new List<int>(); var coins = new List<object>();
            var pay = new List<int>(); var popInfos = new List<object>(); var missions = new List<int>();
            for (int wave = 1; ; wave++)
            {
                Dictionary<string, string> row;
                int lvId = stageId * 100 + wave;
                if (!lvs.TryGetValue(lvId.ToString(), out row)) break;
                exp.Add(Cell(row, "stage_exp"));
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
                    Dictionary<string, string> enemy;
                    if (!drops.TryGetValue(Cell(put, "enemy_id_01").ToString(), out enemy)) enemy = new Dictionary<string, string>();
                    int hpDrops = Cell(enemy, "hp_drop_count"), deadDrops = Cell(enemy, "dead_drop_count");
                    var dropIds = new List<int>();
                    for (int i = 0; i < hpDrops + deadDrops; i++) dropIds.Add(Drop(stageId, rank, enemy, i < hpDrops ? string.Empty : "_death"));
                    // pop_id is the slot of the wave's pops (the stage's put popID - 1)
                    puts.Add(R("pop_id", pop - 1, "enemy_id", Cell(put, "enemy_id_01"), "drop_ids", dropIds,
                        "hpdropcount", hpDrops, "deaddropcount", deadDrops));
                }
                popInfos.Add(puts);
            }
            return R("stage_exp", exp, "coin_price", price, "coin_pops", coins, "pay_ticket_num", pay,
                "missions", missions, "mission_values", new List<int> { 0, 0, 0 }, "enemy_popinfos", popInfos);
        }

        /// <summary>One drop of an enemy, drawn by its hp drops' weights (death "") or its death drops' ("_death"):
        /// nothing, an experience ball (weapon, accessory, princess), a coin or a wood, silver or gold chest.</summary>
        static int Drop(int stageId, int rank, Dictionary<string, string> enemy, string death)
        {
            string[] kinds = { "empty", "weapon_exp", "acce_exp", "hime_exp", "coin", "wood_box", "silver_box", "gold_box" };
            int roll = Roll(Cell(enemy, "prob_total_val" + death + "_rank" + rank)), sum = 0;
            for (int kind = 0; roll >= 0 && kind < kinds.Length; kind++)
            {
                sum += Cell(enemy, kinds[kind] + death + (kind < 5 ? string.Empty : "_rank" + rank));
                if (roll >= sum) continue;
                if (kind < 5) return kind * 10000000;
                int item = Pick(Table("dropgroups"), Pick(Table("stagedrops"), stageId * 100 + kind - 4, "group_"), "item_");
                return item > 0 ? kind * 10000000 + item : 0;
            }
            return 0;
        }

        /// <summary>A row's pick among its name001, name002... by their weights prob_001... out of prob_sum; 0 for none.</summary>
        static int Pick(Dictionary<string, Dictionary<string, string>> table, int id, string name)
        {
            Dictionary<string, string> row;
            if (!table.TryGetValue(id.ToString(), out row)) return 0;
            int roll = Roll(Cell(row, "prob_sum")), sum = 0;
            for (int i = 1; roll >= 0 && row.ContainsKey(name + i.ToString("D3")); i++)
            {
                sum += Cell(row, "prob_" + i.ToString("D3"));
                if (roll < sum) return Cell(row, name + i.ToString("D3"));
            }
            return 0;
        }

        /// <summary>A number below total; -1 when total is none.</summary>
        static int Roll(int total) { return total > 0 ? RandomNumberGenerator.GetInt32(total) : -1; }

        /// <summary>Grants the battle that was dealt, as won: each chest its item; each experience ball the stage's
        /// experience (the first wave's, as the result screen counts it) to the player (levelups exp_ball_0 a level) and
        /// to the piece worn it is for, up to the piece's expball_lv of its level. Returns the chara_data the client saves.</summary>
        static List<object> GrantBattle(UserRecord u)
        {
            int exp = ((List<int>)u.BattlePlan["stage_exp"]).FirstOrDefault();
            // the pieces worn, in the order of the chara_data parts, and the kind of experience ball each takes
            int[] pieces = { u.Weapon, u.Accessory, u.Princess, u.PrincessAcc1 }, balls = { 1, 2, 3, 8 };
            var got = new List<int>();
            foreach (List<object> wave in (List<object>)u.BattlePlan["enemy_popinfos"])
                foreach (Dictionary<string, object> pop in wave)
                    foreach (int drop in (List<int>)pop["drop_ids"])
                    {
                        int kind = drop / 10000000, item = drop % 10000000, ball = Array.IndexOf(balls, kind);
                        if (ball < 0 && kind >= 5 && item > 0) { AddItem(u, item, 1); got.Add(item); }
                        if (ball < 0) continue;
                        u.Exp += exp;
                        int piece = pieces[ball];
                        if (piece > 0) u.ItemExps[piece] = Math.Min(PieceExp(u, piece) + exp,
                            PatchFiles.Int("itemdatas", piece, "expball_lv" + (u.ItemLevels.ContainsKey(piece) ? u.ItemLevels[piece] : 1)));
                    }
            for (int need; (need = PatchFiles.Int("levelups", u.Level, "exp_ball_0")) > 0 && u.Exp >= need; u.Level++) u.Exp -= need;
            var chara = R("chara", R("chara_level", u.Level, "chara_exp", (int)u.Exp, "chara_atk", 0, "chara_hp", 0), "item", ItemData(u, got));
            string[] parts = { "weapon", "acce", "princess", "hacce" }, ids = { "weapon_item_id", "acce_item_id", "hime_item_id", "hacce_item_id" };
            for (int i = 0; i < parts.Length; i++)
                if (pieces[i] > 0) chara[parts[i]] = R(ids[i], pieces[i], "expball_count", PieceExp(u, pieces[i]),
                    "master_flg", u.ItemMasters.ContainsKey(pieces[i]) ? u.ItemMasters[pieces[i]] : 0);
            return new List<object> { chara };
        }

        static int PieceExp(UserRecord u, int piece) { int exp; u.ItemExps.TryGetValue(piece, out exp); return exp; }

        /// <summary>Takes off the tickets a battle's result or abort says were spent: con, the charged tickets its
        /// continues took; t_con, the continue tickets; useticket 1 or 2, a paid wave bought with t_bet charged or
        /// continue tickets.</summary>
        static void SpendBattleTickets(Request q, UserRecord u)
        {
            int bet = Math.Max(0, ParseInt(q.Plain("t_bet"))), paid = ParseInt(q.Plain("useticket"));
            u.ChargedTicket = Math.Max(0, u.ChargedTicket - Math.Max(0, ParseInt(q.Plain("con"))) - (paid == 1 ? bet : 0));
            u.ContinueTicket = Math.Max(0, u.ContinueTicket - Math.Max(0, ParseInt(q.Plain("t_con"))) - (paid == 2 ? bet : 0));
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
