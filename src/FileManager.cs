/*
 * Stores the game's JSON save data under Application.persistentDataPath and loads bundled text
 * assets from Resources. Each typed read parses a file through ReadFile and falls back to a fresh
 * object when the text is empty. Each typed write serializes with JsonUtility and goes through
 * WriteFile. Recorded car paths are stored in tenths: WriteRecordCar multiplies and truncates, and
 * ReadRecordCar divides back. ReadFile returns an empty string on any read failure, which is what
 * lets a missing file count as a first run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FileManager : MonoSingleton<FileManager> {

    /// <summary>
    /// isFirst comes back true only when the save file is missing or empty, and in that case a
    /// default UserInfo is returned.
    /// </summary>
    public Consts.UserInfo ReadUserInfo(ref bool isFirst)
    {
        Consts.UserInfo userInfo = null;

        string json = FileManager.Instance.ReadFile("/Json/userInfo.json");

        if (!string.IsNullOrEmpty(json))
        {
            userInfo = JsonUtility.FromJson<Consts.UserInfo>(json);

            isFirst = false;
        }
        else
        {
            userInfo = new Consts.UserInfo();

            isFirst = true;
        }

        return userInfo;
    }

    public void WriteUserInfo(Consts.UserInfo userInfo)
    {
        // Incremented before serializing, so the stored count already includes this save.
        userInfo.saveCount++;

        string json = JsonUtility.ToJson(userInfo);

        FileManager.Instance.WriteFile(json, "/Json/userInfo.json");
    }

    public Consts.HardWareInfo ReadHardInfo()
    {
        Consts.HardWareInfo hardInfo = null;

        string json = FileManager.Instance.ReadFile("/Json/hardwareInfo.json");

        if (!string.IsNullOrEmpty(json))
        {
            hardInfo = JsonUtility.FromJson<Consts.HardWareInfo>(json);
        }
        else
        {
            hardInfo = new Consts.HardWareInfo();
        }

        return hardInfo;
    }

    public void WriteHardInfo(Consts.HardWareInfo hardInfo)
    {
        string json = JsonUtility.ToJson(hardInfo);

        FileManager.Instance.WriteFile(json, "/Json/hardwareInfo.json");
    }

    public Consts.RecordCar ReadRecordCar(int index)
    {
        Consts.RecordCar recordCar = null;

        int randomIndex;
        // In debug record mode the variant is fixed by MetaInfo.multiGhostIndex. Otherwise int
        // Random.Range excludes its upper bound, so variant 0, 1 or 2 is picked.
        if(Consts.MetaInfo.debugRecord)
        {
            randomIndex = Consts.MetaInfo.multiGhostIndex;
        }
        else
        {
            randomIndex = Random.Range(0, 3);
        }

        // Reads from the bundled Resources folder, not from persistentDataPath where
        // WriteRecordCar saves. The asset must exist, since .text is read straight from the load
        // result.
        string json = Resources.Load<TextAsset>("Json/recordData/"+index+"_" + randomIndex).text;

        if (!string.IsNullOrEmpty(json))
        {
            recordCar = JsonUtility.FromJson<Consts.RecordCar>(json);
        }
        else
        {
            recordCar = new Consts.RecordCar();
        }

        // Undoes the tenths encoding of WriteRecordCar, so a stored x of 12 becomes 1.2.
        for(int i = 0 ; i < recordCar.listPosition.Count ; i++)
        {
            recordCar.listPosition[i] = recordCar.listPosition[i] / 10f;
        }
        for(int i = 0 ; i < recordCar.listEulerAngles.Count ; i++)
        {
            recordCar.listEulerAngles[i] = recordCar.listEulerAngles[i] / 10f;
        }

        return recordCar;
    }

    public void WriteRecordCar(Consts.RecordCar recordCar, int index)
    {
        // The lists of the passed object are rewritten in place, so the caller sees the tenths
        // values afterwards.
        recordCar.length = recordCar.listPosition.Count;
        for(int i = 0 ; i < recordCar.listPosition.Count ; i++)
        {
            // Each component is multiplied by 10 and cast to int, which truncates toward zero. So
            // 1.27 becomes 12 and -1.27 becomes -12, and one decimal place survives.
            recordCar.listPosition[i] = new Vector3((int)(recordCar.listPosition[i].x * 10), (int)(recordCar.listPosition[i].y * 10f), (int)(recordCar.listPosition[i].z * 10f));
        }
        for(int i = 0 ; i < recordCar.listEulerAngles.Count ; i++)
        {
            recordCar.listEulerAngles[i] = new Vector3((int)(recordCar.listEulerAngles[i].x * 10), (int)(recordCar.listEulerAngles[i].y * 10f), (int)(recordCar.listEulerAngles[i].z * 10f));
        }

        string json = JsonUtility.ToJson(recordCar);

        int recordIndex = 0;
        string fileName;
        // Probes index_0, index_1 and so on until ReadFile returns empty. With 3_0 and 3_1
        // present, the new record goes to 3_2. An existing but empty file also counts as free and
        // is overwritten.
        while( true )
        {
            fileName = "/Json/recordData/"+index+"_" + recordIndex + ".json";
            string readJson = FileManager.Instance.ReadFile(fileName);
            if(string.IsNullOrEmpty(readJson))
            {
                break;
            }
            recordIndex++;
        }
        FileManager.Instance.WriteFile(json, fileName);
    }

    //路径写进来
	public void WriteFile(string text,string path)
	{
		string url= Application.persistentDataPath;//这个是路径
		// Creates any missing folders first, so nested paths such as /Json/recordData/ can be
		// written on a fresh install.
		Directory.CreateDirectory(Path.GetDirectoryName(url + path));
		// Overwrites any existing file at that path.
		StreamWriter sw = new StreamWriter(url + path);//存储的文档路径
		sw.Write(text);
		sw.Flush();
		sw.Close();
	}

	//获取文件存储里的文件
	public string ReadFile(string path)
	{
		string url= Application.persistentDataPath;//这个是路径
		string retStr = string.Empty;
		// Any exception, including a missing file, leaves retStr empty, and callers treat empty as
		// no data.
		try{
			//读取文档（不同文档存储方法可能不一样）
			using (StreamReader sr = File.OpenText(url + path))
			{
				retStr = sr.ReadToEnd();
			}
		}
		catch (System.Exception e)
		{
			System.Console.WriteLine("The file could not be read:");
			System.Console.WriteLine(e.Message);
			UnityEngine.Debug.Log(e.Message);
            // Makes sure the Json folder exists after a failed read.
            Directory.CreateDirectory(url + "/Json");
		}

		return retStr;
	}

    public string ReadUUID()
    {
        // Empty until WriteUUID has stored one.
        string strUUID = FileManager.Instance.ReadFile("/Json/uuid");

        return strUUID;
    }

    public void WriteUUID(string uuid)
    {
        FileManager.Instance.WriteFile(uuid, "/Json/uuid");
    }

    public List<string> ReadText(Consts.LANGUAGE languageCode)
    {
        // Loads and parses the whole text table on every call; only the list for the asked
        // language is returned.
        string json = Resources.Load<TextAsset>("Json/textData").text;
        Consts.TextData textData = JsonUtility.FromJson<Consts.TextData>(json);
        return textData.GetLanguage(languageCode);
    }

    public List<string> ReadText(string language)
    {
        string json = Resources.Load<TextAsset>("Json/textData").text;
        Consts.TextData textData = JsonUtility.FromJson<Consts.TextData>(json);
        return textData.GetLanguage(language);
    }
}
