/*
 * Downloads a fixed set of published spreadsheet tabs as CSV text and writes each one to a local
 * file named after its table. DownloadGameData builds the list from MakeDownloadList and reports
 * the total to the loading operation. It then requests the tabs one after another and marks each
 * as finished whether or not the request succeeded, so progress always reaches the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using CsvHelper;

public class DataDownloader
{
    /// <summary>
    /// Pairs a tab's gid, which is substituted into onlineCsvPath, with the table name that becomes
    /// the saved file's name.
    /// </summary>
    [Serializable]
    class CsvData
    {
        public CsvData(string sheetId, string tableName)
        {
            this.sheetId = sheetId;
            this.tableName = tableName;
        }

        public string sheetId;
        public string tableName;

    }
    /// <summary>
    /// The {0} slot receives a CsvData sheetId, so each entry selects one tab of the same published
    /// spreadsheet.
    /// </summary>
    static string onlineCsvPath = "https://docs.google.com/spreadsheets/d/e/YOUR_PUBLISHED_SHEET_ID/pub?gid={0}&single=true&output=csv";

    /// <summary>
    /// The path is relative to the working directory; for example, table RefItem is written to
    /// Assets/Data/RefItem.csv, replacing any existing file.
    /// </summary>
    static string saveCsvPath = "Assets/Data/{0}.csv";

    public static IEnumerator DownloadGameData(LoadingOpration opration)
    {
        yield return null;
        List<CsvData> csvList = MakeDownloadList();
        opration.AddTotal(csvList.Count);
        foreach (CsvData csvData in csvList)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(string.Format(onlineCsvPath, csvData.sheetId)))
            {
                // Requests run sequentially: the next tab is not requested until this one
                // completes.
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    // A failed tab leaves its previous local file, if any, untouched, and the loop
                    // moves on to the next tab.
                    Debug.LogError("Download failed: " + csvData.tableName + " " + request.error);
                }
                else
                {
                    File.WriteAllText(string.Format(saveCsvPath, csvData.tableName), request.downloadHandler.text);
                    Debug.Log("Downloaded " + csvData.tableName);
                }
            }
            // This sits outside the success branch so that failed downloads still advance
            // progress.
            opration.AddFinished(1);
        }
    }


    static List<CsvData> MakeDownloadList()
    {

        List<CsvData> csvList = new List<CsvData>();

        csvList.Add(new CsvData("0", "RefItem"));
        csvList.Add(new CsvData("1957654851", "RefText"));
        csvList.Add(new CsvData("1016221735", "RefCustomer"));
        csvList.Add(new CsvData("1288699612", "RefLevel"));
        csvList.Add(new CsvData("177509618", "RefChapter"));
        csvList.Add(new CsvData("349365253", "RefStory"));
        csvList.Add(new CsvData("280902803", "RefEnding"));
        csvList.Add(new CsvData("1466506534", "RefCutscene"));
        csvList.Add(new CsvData("2045683582", "RefEvent"));
        csvList.Add(new CsvData("689959204", "RefGesture"));
        csvList.Add(new CsvData("436183397", "RefNewsPaper"));
        csvList.Add(new CsvData("746801861", "RefTool"));
        csvList.Add(new CsvData("891174586", "RefInGameText"));
        csvList.Add(new CsvData("678530723", "RefGameConstant"));
        csvList.Add(new CsvData("2043148958", "RefAchievement"));
        csvList.Add(new CsvData("1725181760", "RefRanking"));
        csvList.Add(new CsvData("1221958114", "RefTutorial"));
        csvList.Add(new CsvData("321113817", "RefReward"));

        return csvList;
    }
}
