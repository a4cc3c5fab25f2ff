/*
 * Parses a tab-separated instrument export, read as GB2312 text, into strings of the form
 * "@@-barcode@@item@@result". Decode walks the lines once. Each line is first checked as a sample
 * row against the current item and column indexes. It is then passed to GetBarcodeAndResultIndex,
 * which may start a new item section and read that section's header to reset the indexes. Section
 * markers and header names come from "T_" appSettings entries loaded by LoadTestItem and matched
 * through GetSampleInfoByKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;
using System.IO;
using Decode;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Reflection;

namespace VD_NEW
{
    public class Decoder : AbstractDecoder
    {
        /// <summary>
        /// A line starting with a digit is treated as a sample row; any other line can only act as
        /// an item or header line.
        /// </summary>
        Regex numStartRegex = new Regex("^[0-9]");

        /// <summary>
        /// Config keys whose values are comma-separated regex alternatives for the item-line
        /// marker, the barcode column header and the result column header.
        /// </summary>
        const string SETTING_ITEM = "T_ITEM";
        const string SETTING_BARCODE = "T_BARCODE";
        const string SETTING_RESULT = "T_RESULT";

        public override List<string> Decode(string data)
        {
            List<string> results = new List<string>();
            HashSet<string> barcodes = new HashSet<string>();
            using (StreamReader sr = new StreamReader(data, Encoding.GetEncoding("gb2312")))
            {
                string dataAll = sr.ReadToEnd();
                string[] lines = Regex.Split(dataAll, Environment.NewLine, RegexOptions.IgnoreCase);
                // resultNum starts at -1 so no row is emitted until a header supplying the result
                // column has been read; barcodeNum defaults to column 0.
                int barcodeNum = 0, resultNum = -1;
                string itemName = "";
                Dictionary<string, string> keySetting = LoadTestItem();
                for (int i = 0; i < lines.Length; i++)
                {
                    if (string.IsNullOrEmpty(lines[i]))
                    {
                        continue;
                    }
                    if (!string.IsNullOrWhiteSpace(lines[i]) && numStartRegex.IsMatch(lines[i]))//序号不为空
                    {
                        string[] cells = Regex.Split(lines[i], "\t", RegexOptions.IgnoreCase);
                        // Rows are skipped outside a configured item section, before a result
                        // column is known, or when too short to hold both indexed columns.
                        if (!string.IsNullOrEmpty(itemName) && resultNum != -1 && cells.Length > Math.Max(barcodeNum, resultNum))
                        {
                            // The set counts distinct barcodes while results keeps every row, so
                            // the summary can report fewer barcodes than results.
                            barcodes.Add(cells[barcodeNum]);
                            cells[resultNum] = cells[resultNum].Trim();
                            results.Add("@@-" + cells[barcodeNum] + "@@" + itemName + "@@" + cells[resultNum]);
                        }
                    }
                    // Runs for every non-empty line, sample rows included, and may advance i past
                    // the header of a new section.
                    GetBarcodeAndResultIndex(ref i, ref itemName, ref barcodeNum, ref resultNum, keySetting, lines);

                } //end for
                msgs.Add("共扫描到条码[" + barcodes.Count.ToString() + "]个,结果[" + results.Count.ToString() + "]个");
            }
            return results;
        }

        public override bool IsComplete(string data)
        {
            // Serial input is always treated as complete; otherwise the file counts as complete
            // when FileUtil.CheckFileHasRead returns false for the path.
            if (DecodeMethod == Utils.CommunicateWay.Serial)
            {
                return true;		//串口通信认为文件是完整的
            }
            return !FileUtil.CheckFileHasRead(data);
        }
        /// <summary>
        /// 加载检验项目对应的RE
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> LoadTestItem()
        {
            Dictionary<string, string> setting = new Dictionary<string, string>();
            // If a "<assembly path>.config" file exists beside this assembly, its appSettings are
            // read; otherwise the host application's appSettings are used. Only keys starting with
            // "T_" are kept, so item mappings such as "T_GLU" and the three marker keys share one
            // dictionary.
            string path = Assembly.GetExecutingAssembly().Location;
            string configPath = string.Format("{0}.config", path);
            if (!File.Exists(configPath))
            {
                string[] keys = ConfigurationManager.AppSettings.AllKeys;
                foreach (string key in keys)
                {
                    if (key.StartsWith("T_"))
                    {
                        setting.Add(key, ConfigurationManager.AppSettings[key]);
                    }
                }
            }
            else
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(path);
                string[] keys = config.AppSettings.Settings.AllKeys;
                foreach (string key in keys)
                {
                    if (key.StartsWith("T_"))
                    {
                        setting.Add(key, config.AppSettings.Settings[key].Value);
                    }
                }
            }
            return setting;
        }

        /// <summary>
        /// 根据文件头标识获取信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="inputValue"></param>
        /// <param name="keySetting"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        private string GetSampleInfoByKey(string key, string inputValue, Dictionary<string, string> keySetting, bool replace)
        {
            // The indexer throws KeyNotFoundException if the key was not configured. A value such
            // as "a,b" becomes the pattern "(a)|(b)".
            string re = keySetting[key];
            string value = "";
            string pattern = string.Format("({0})", string.Join(")|(", re.Split(',')));
            //判断是否匹配
            if (Regex.IsMatch(inputValue, pattern))
            {
                // Replace mode strips every match and returns the trimmed remainder, e.g. marker
                // "Item:" on "Item: GLU" gives "GLU". Otherwise the first match's full text is
                // returned, and without a match the result is empty.
                if (replace)
                {//替换
                    value = Regex.Replace(inputValue, pattern, "");
                }
                else
                {
                    value = Regex.Match(inputValue, pattern, RegexOptions.Singleline).Groups[0].Value;
                }
            }
            return value.Trim();
        }


        private void GetBarcodeAndResultIndex(ref int i, ref string itemName, ref int barcodeNum, ref int resultNum, Dictionary<string, string> keySetting, string[] lines)
        {
            string item = GetSampleInfoByKey(SETTING_ITEM, lines[i], keySetting, true);
            if (!string.IsNullOrEmpty(item))
            {
                // The extracted name is looked up as "T_" plus the name, and its configured value
                // becomes the item label in the output.
                item = "T_" + item;
                if (keySetting.Keys.Contains(item))
                {//在检验项目内
                    itemName = keySetting[item];
                    string line = string.Empty;
                    // Skips blank lines after the item line and reads the next non-empty one as
                    // the column header; this advances the caller's loop index, so the header line
                    // is never treated as a sample row. It stops at the end of the file.
                    while (++i < lines.Length && string.IsNullOrEmpty(line = lines[i])) { }
                    string[] headers = Regex.Split(line, "\t", RegexOptions.IgnoreCase);
                    string barcodeSet = GetSampleInfoByKey(SETTING_BARCODE, line, keySetting, false);
                    string resultSet = GetSampleInfoByKey(SETTING_RESULT, line, keySetting, false);
                    // A header cell must equal the matched text exactly; if none does, the index
                    // from an earlier section is kept.
                    int k = Array.IndexOf<string>(headers, barcodeSet);
                    if (k != -1)
                    {
                        barcodeNum = k;
                    }
                    k = Array.IndexOf<string>(headers, resultSet);
                    if (k != -1)
                    {
                        resultNum = k;
                    }

                }
                else
                {
                    // An unconfigured item clears itemName, so its rows are skipped until the next
                    // configured item appears.
                    itemName = "";
                }
            }

        }
    }
}
