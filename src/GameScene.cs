/*
 * Builds a level from a JSON map resource as a coroutine. It resets the UI, shows the game view
 * and a loading popup, then clears or creates the named containers under the GameRoot object. It
 * then instantiates plane, player, object and mission-object prefabs from the parsed map, yielding
 * between batches. Positions of objects named Ground form a 30-unit grid, from which edge and
 * corner decoration cells are computed and filled with Deco prefabs. GSE_MainClass and
 * GSE_SubClass are the shapes JsonUtility fills from the map text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameScene : MonoBehaviour
{
    /// <summary>
    /// Holds the GameView returned by UIManager.Show in SetStage; it is set before any level object
    /// exists and used once the build completes.
    /// </summary>
    private GameView _view;

    public static string GetScenePath()
    {
        return "Scene/Game";
    }
    public GameScene()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Counts down from the last child so each DestroyImmediate, which removes the child at
        // once, does not shift the indices still to be visited.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Run with StartCoroutine, since the level is spread over several frames. option is copied and
    /// must not already hold the keys gameMode or stageNumber, because Dictionary.Add throws on a
    /// duplicate key. stageNumber selects both the map file and the saved coin state.
    /// </summary>
    public IEnumerator SetStage(GameMode gm, int stageNumber, Dictionary<string, object> option = null)
    {
        // Batch counters shared by all four object loops: prefabLoadCount counts instantiations
        // since the last yield, and prefabLoadCountMax is the adaptive limit, starting at 1.
        int prefabLoadCount;
        int prefabLoadCountMax;
        
        prefabLoadCount = 0;
        prefabLoadCountMax = 1;

        // Sets Time.timeScale to zero so scaled game time does not advance while the level is
        // being assembled.
        Time.timeScale = 0;
        MonoSingleton<UIManager>.Instance.Cleanse();

        Dictionary<string, object> dic;
        if(option != null)
        {
            // Copies the caller's option so the two keys added below do not change the caller's
            // dictionary.
            dic = new Dictionary<string, object>(option);
        }
        else
        {
            dic = new Dictionary<string, object>();
        }
        dic.Add("gameMode", gm);
        dic.Add("stageNumber", stageNumber);
        // The view receives the combined dictionary before the level objects exist; the loading
        // popup is shown on top afterwards.
        _view = MonoSingleton<UIManager>.Instance.Show<GameView>(dic);

        var popup = MonoSingleton<UIManager>.Instance.Show<LoadingPopup>();

        GameObject root = GameObject.Find("GameRoot");

        // Without a GameRoot in the scene the coroutine logs and ends here, so neither the level
        // build nor the SetChild2 call and popup hiding at the end run.
        if (root == null)
        {
            Debug.Log("Cannot Find GameRoot!");
            yield break;
        }

        // Names of the container children under GameRoot; each loop below parents its prefabs to
        // the container matching its subPath, and Deco holds the generated decorations.
        List<string> startList = new List<string> { "Object", "Plane", "Player", "MissionObject", "Deco" };
        for (int i = 0; i < startList.Count; i++)
        {
            var tmpTrans = root.transform.Find(startList[i]);
            if (tmpTrans != null)
            {
                // DestroyImmediate is required here because the loop re-reads childCount; a
                // deferred Destroy would leave child 0 in place and the loop would never end.
                while (tmpTrans.childCount > 0)
                {
                    DestroyImmediate(tmpTrans.GetChild(0).gameObject);
                }
            }
            else
            {
                // A missing container is made by cloning a fresh empty GameObject under root,
                // renaming the clone, and destroying the parentless template.
                GameObject CreateObj = new GameObject();
                Instantiate(CreateObj, root.transform).name = startList[i];
                Destroy(CreateObj);
            }
        }
       
        // new Vector3(0, 0, 0) * 30 is the zero vector, so adding transOffset to each local
        // position leaves it unchanged.
        Vector3 transOffset = new Vector3(0, 0, 0) * 30;

        GSE_MainClass mapData = null;

        string filePath = "";

        // GM_MULTI passes this first test too, but the third assignment overrides it, so multi
        // stage 3 loads Json/mapData/M03 while GM_STAGE stage 3 loads Json/mapData/3; any other
        // mode leaves filePath empty.
        if (gm == GameMode.GM_STAGE || gm == GameMode.GM_MULTI)
            filePath = "Json/mapData/" + stageNumber.ToString();
        if (gm == GameMode.GM_CHALLENGE)
            filePath = "Json/mapData/challenge";
        if (gm == GameMode.GM_MULTI)
            filePath = "Json/mapData/" + "M" + stageNumber.ToString("00");

        TextAsset ta = Resources.Load<TextAsset>(filePath);

        {
            string tempString = ta.text;
            // An empty map text skips the whole build, but the SetChild2 call and popup hiding
            // after this block still run.
            if (!string.IsNullOrEmpty(tempString))
            {
                // groundList gathers world positions of Ground tiles, truncated to ints, for the
                // decoration pass that runs after all objects are placed.
                List<Vector3Int> groundList = new List<Vector3Int>();
                mapData = JsonUtility.FromJson<GSE_MainClass>(tempString);
               
                // The part of Name before the first space picks the prefab under
                // Prefabs/Ingame/<subPath>/, while the full Name becomes the instance name.
                // Entries such as "Ground 2" therefore share one prefab yet stay distinguishable.
                for (int i = 0; i < mapData.InGamePlane.Count; i++)
                {
                    GSE_SubClass objectInfo = mapData.InGamePlane[i];
                    string subPath = "Plane";
                    string originName;
                    string name;
                    originName = objectInfo.Name;
                    name = objectInfo.Name.Split(' ')[0];
                    

                    GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                    tmpObject.name = originName;
                   
                    // Transform holds nine ints (position, Euler angles and scale), each stored
                    // times ten; for example 300, 0, -150 gives local position (30, 0, -15), and a
                    // scale entry of 10 gives 1.
                    tmpObject.transform.localPosition = new Vector3(objectInfo.Transform[0], objectInfo.Transform[1], objectInfo.Transform[2]) / 10f;
                    tmpObject.transform.localPosition += transOffset;
                    tmpObject.transform.localEulerAngles = new Vector3(objectInfo.Transform[3], objectInfo.Transform[4], objectInfo.Transform[5]) / 10f;
                    tmpObject.transform.localScale = new Vector3(objectInfo.Transform[6], objectInfo.Transform[7], objectInfo.Transform[8]) / 10f;

                    // Compares the full instance name, so only entries named exactly Ground are
                    // recorded; the stored position is world space, and the int cast truncates
                    // toward zero.
                    if (tmpObject.name == "Ground")
                    {
                        groundList.Add(new Vector3Int((int)tmpObject.transform.position.x, (int)tmpObject.transform.position.y, (int)tmpObject.transform.position.z));
                    }

                    // Option values are ints, so dividing by 10 is integer division: 25 becomes 2,
                    // dropping the fraction. Option must hold at least three entries for any
                    // prefab carrying CartObject or PatrolCarObject, otherwise indexing throws.
                    if (tmpObject.GetComponent<CartObject>() != null)
                    {
                        tmpObject.GetComponent<CartObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<CartObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<CartObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (tmpObject.GetComponent<PatrolCarObject>() != null)
                    {
                        tmpObject.GetComponent<PatrolCarObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    // The post-increment compares the old count, so with the limit at 1 the third
                    // instance triggers a yield. The limit then drops by one (never below 1) when
                    // the last frame took longer than about 1/60 s, or grows by one otherwise, and
                    // the coroutine waits a frame. The counter carries over between the four
                    // loops.
                    if (prefabLoadCount++ > prefabLoadCountMax)
                    {
                        prefabLoadCount = 0;
                        if (Time.deltaTime > 0.016666668f)
                        {
                            prefabLoadCountMax = Mathf.Max(1, prefabLoadCountMax - 1);
                        }
                        else
                        {
                            ++prefabLoadCountMax;
                        }
                        yield return null;
                    }
                }

                // Players are placed under the Player container by the same rules, but they are
                // not added to groundList.
                for (int i = 0; i < mapData.InGamePlayer.Count; i++)
                {
                    GSE_SubClass objectInfo = mapData.InGamePlayer[i];
                    string subPath = "Player";
                    string originName;
                    string name;
                    originName = objectInfo.Name;
                    name = objectInfo.Name.Split(' ')[0];

                    GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                    tmpObject.name = originName;
                   
                    tmpObject.transform.localPosition = new Vector3(objectInfo.Transform[0], objectInfo.Transform[1], objectInfo.Transform[2]) / 10f;
                    tmpObject.transform.localPosition += transOffset;
                    tmpObject.transform.localEulerAngles = new Vector3(objectInfo.Transform[3], objectInfo.Transform[4], objectInfo.Transform[5]) / 10f;
                    tmpObject.transform.localScale = new Vector3(objectInfo.Transform[6], objectInfo.Transform[7], objectInfo.Transform[8]) / 10f;

                    if (tmpObject.GetComponent<CartObject>() != null)
                    {
                        tmpObject.GetComponent<CartObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<CartObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<CartObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (tmpObject.GetComponent<PatrolCarObject>() != null)
                    {
                        tmpObject.GetComponent<PatrolCarObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    // Same frame budget as the plane loop, continuing its counter.
                    if (prefabLoadCount++ > prefabLoadCountMax)
                    {
                        prefabLoadCount = 0;
                        if (Time.deltaTime > 0.016666668f)
                        {
                            prefabLoadCountMax = Mathf.Max(1, prefabLoadCountMax - 1);
                        }
                        else
                        {
                            ++prefabLoadCountMax;
                        }
                        yield return null;
                    }
                }

                // itemCoinIndex numbers coins in the order they appear in InGameObject, starting
                // at 0. This order is what links each coin to its saved state, so reordering map
                // entries changes which coins count as collected.
                int itemCoinIndex = 0;

                for (int i = 0; i < mapData.InGameObject.Count; i++)
                {
                    GSE_SubClass objectInfo = mapData.InGameObject[i];
                    string subPath = "Object";
                    string originName;
                    string name;
                    originName = objectInfo.Name;
                    name = objectInfo.Name.Split(' ')[0];

                    GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                    tmpObject.name = originName;
                    
                    tmpObject.transform.localPosition = new Vector3(objectInfo.Transform[0], objectInfo.Transform[1], objectInfo.Transform[2]) / 10f;
                    tmpObject.transform.localPosition += transOffset;
                    tmpObject.transform.localEulerAngles = new Vector3(objectInfo.Transform[3], objectInfo.Transform[4], objectInfo.Transform[5]) / 10f;
                    tmpObject.transform.localScale = new Vector3(objectInfo.Transform[6], objectInfo.Transform[7], objectInfo.Transform[8]) / 10f;

                    if (tmpObject.GetComponent<ItemObject>() != null)
                    {
                        var tmpItemObject = tmpObject.GetComponent<ItemObject>();
                        if (tmpObject.GetComponent<ItemObject>().type == ItemObject.ItemType.coin)
                        {
                            tmpItemObject.itemIndex = itemCoinIndex;
                            itemCoinIndex++;
                            // A coin stays active only when MainManager reports it as still
                            // remaining for this stage and index; non-coin items keep their
                            // prefab's active state.
                            tmpItemObject.gameObject.SetActive(MonoSingleton<MainManager>.Instance.GetStageCoinIsRemain(stageNumber, tmpItemObject.itemIndex));
                        }
                    }

                    if (tmpObject.GetComponent<CartObject>() != null)
                    {
                        tmpObject.GetComponent<CartObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<CartObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<CartObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (tmpObject.GetComponent<PatrolCarObject>() != null)
                    {
                        tmpObject.GetComponent<PatrolCarObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (prefabLoadCount++ > prefabLoadCountMax)
                    {
                        prefabLoadCount = 0;
                        if (Time.deltaTime > 0.016666668f)
                        {
                            prefabLoadCountMax = Mathf.Max(1, prefabLoadCountMax - 1);
                        }
                        else
                        {
                            ++prefabLoadCountMax;
                        }
                        yield return null;
                    }
                }

                // Mission objects follow the same placement rules and the same option handling.
                for (int i = 0; i < mapData.InGameMissionObject.Count; i++)
                {
                    GSE_SubClass objectInfo = mapData.InGameMissionObject[i];
                    string subPath = "MissionObject";
                    string originName;
                    string name;
                    originName = objectInfo.Name;
                    name = objectInfo.Name.Split(' ')[0];

                    GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                    tmpObject.name = originName;
                    
                    tmpObject.transform.localPosition = new Vector3(objectInfo.Transform[0], objectInfo.Transform[1], objectInfo.Transform[2]) / 10f;
                    tmpObject.transform.localPosition += transOffset;
                    tmpObject.transform.localEulerAngles = new Vector3(objectInfo.Transform[3], objectInfo.Transform[4], objectInfo.Transform[5]) / 10f;
                    tmpObject.transform.localScale = new Vector3(objectInfo.Transform[6], objectInfo.Transform[7], objectInfo.Transform[8]) / 10f;

                    if (tmpObject.GetComponent<CartObject>() != null)
                    {
                        tmpObject.GetComponent<CartObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<CartObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<CartObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (tmpObject.GetComponent<PatrolCarObject>() != null)
                    {
                        tmpObject.GetComponent<PatrolCarObject>()._moveVelo = objectInfo.Option[0] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._waitTime = objectInfo.Option[1] / 10;
                        tmpObject.GetComponent<PatrolCarObject>()._distance = objectInfo.Option[2] / 10;
                    }

                    if (prefabLoadCount++ > prefabLoadCountMax)
                    {
                        prefabLoadCount = 0;
                        if (Time.deltaTime > 0.016666668f)
                        {
                            prefabLoadCountMax = Mathf.Max(1, prefabLoadCountMax - 1);
                        }
                        else
                        {
                            ++prefabLoadCountMax;
                        }
                        yield return null;
                    }
                }

                {
                    //소켓 생성부
                    //4방향으로 한칸 뛴 위치에 바닥이 조각이 존재하는가?
                    //존재하는 조각의 4방향에 이 조각이 존재하지 않다면 바닥 장식 생성
                    Dictionary<Vector3Int, int> outSocketList = new Dictionary<Vector3Int, int>();
                    // First pass: every empty cell 30 units away along x or z from a ground tile
                    // is counted once per neighbouring ground tile. insideSocketList is reused:
                    // after this pass it is cleared and refilled with edge masks.
                    Dictionary<Vector3Int, int> insideSocketList = new Dictionary<Vector3Int, int>();
                    // Collects cells reached only diagonally, each with a bitmask of the
                    // directions in which ground lies.
                    Dictionary<Vector3Int, int> angleSocketList = new Dictionary<Vector3Int, int>();
                    for (int j = 0; j < groundList.Count; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            List<Vector3Int> tempList = new List<Vector3Int>{
                            new Vector3Int(0, 0, 30),
                            new Vector3Int(30, 0, 0),
                            new Vector3Int(0, 0, -30),
                            new Vector3Int(-30, 0, 0)};
                            Vector3Int targetPos = groundList[j] + tempList[i];
                            // Exists scans the whole list for each neighbour, so this pass costs
                            // about four times the square of the tile count.
                            if (groundList.Exists(data => data == targetPos))
                                continue;

                            if (insideSocketList.ContainsKey(targetPos))
                                insideSocketList[targetPos] += 1;
                            else
                                insideSocketList.Add(targetPos, 1);
                        }
                    }

                    foreach (KeyValuePair<Vector3Int, int> target in insideSocketList)
                    {
                        // Cells bordered on three or four sides are filled: they go to
                        // outSocketList and join groundList, so the later passes treat them as
                        // ground. An empty cell with ground at its +z, +x and -x sides gets count
                        // 3 and is filled.
                        if (target.Value >= 3)
                        {
                            outSocketList.Add(target.Key, target.Value);
                            groundList.Add(target.Key);
                        }
                    }
                    insideSocketList.Clear();

                    // Each empty neighbour that is not a filled cell collects bit i for the offset
                    // that reached it: 1 for +z, 2 for +x, 4 for -z and 8 for -x from the ground
                    // tile. A cell with ground only at its -z side gets 1, and one with ground at
                    // -z and -x gets 1 + 2 = 3. Each ground position reaches a cell by only one
                    // offset, so masks stay within 0 to 15.
                    for (int j = 0; j < groundList.Count; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            List<Vector3Int> tempList = new List<Vector3Int>{
                            new Vector3Int(0, 0, 30),
                            new Vector3Int(30, 0, 0),
                            new Vector3Int(0, 0, -30),
                            new Vector3Int(-30, 0, 0)};
                            Vector3Int targetPos = groundList[j] + tempList[i];
                            if (groundList.Exists(data => data == targetPos))
                                continue;

                            if (outSocketList.ContainsKey(targetPos))
                                continue;

                            if (insideSocketList.ContainsKey(targetPos))
                                insideSocketList[targetPos] += 1 << i;
                            else
                                insideSocketList.Add(targetPos, 1 << i);
                        }
                    }

                    // Third pass: diagonal cells that are not already ground, filled or edge cells
                    // get a corner mask, with bit 1 for offset (-30, +30), 2 for (+30, +30), 4 for
                    // (+30, -30) and 8 for (-30, -30).
                    for (int j = 0; j < groundList.Count; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            List<Vector3Int> tempList = new List<Vector3Int>{
                            new Vector3Int(-30, 0, 30),
                            new Vector3Int(30, 0, 30),
                            new Vector3Int(30, 0, -30),
                            new Vector3Int(-30, 0, -30)};
                            Vector3Int targetPos = groundList[j] + tempList[i];
                            if (groundList.Exists(data => data == targetPos))
                                continue;

                            if (outSocketList.ContainsKey(targetPos))
                                continue;

                            if (insideSocketList.ContainsKey(targetPos))
                                continue;

                            if (angleSocketList.ContainsKey(targetPos))
                                angleSocketList[targetPos] += 1 << i;
                            else
                                angleSocketList.Add(targetPos, 1 << i);
                        }
                    }

                    //장식 소켓

                    foreach (KeyValuePair<Vector3Int, int> target in outSocketList)
                    {
                        // Filled cells get an unrotated deco_3, placed in world space at the cell
                        // position.
                        string subPath = "Deco";
                        string name = "deco_3";
                        GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                        tmpObject.transform.position = target.Key;
                    }

                    List<KeyValuePair<string, int>> tempSocketList;
                    // Edge lookup indexed by the second-pass mask. A single side uses deco_1
                    // turned 90 degrees per bit (masks 1, 2, 4, 8 give 0, 90, 180, 270), and two
                    // adjacent sides use deco_2. Opposite sides or three and more fall back to
                    // deco_3. Index 0 is never reached, since every entry has at least one bit.
                    tempSocketList = new List<KeyValuePair<string, int>>{
                        new KeyValuePair<string, int>("deco_3", 0),
                        new KeyValuePair<string, int>("deco_1", 0),//1,0
                        new KeyValuePair<string, int>("deco_1", 90),//2,1
                        new KeyValuePair<string, int>("deco_2", 270),//1,2
                        new KeyValuePair<string, int>("deco_1", 180),//0,1
                        new KeyValuePair<string, int>("deco_3", 0),//3,0
                        new KeyValuePair<string, int>("deco_2", 0),//2,2
                        new KeyValuePair<string, int>("deco_3", 0),//3,3
                        new KeyValuePair<string, int>("deco_1", 270),//0,3
                        new KeyValuePair<string, int>("deco_2", 180),//1,2
                        new KeyValuePair<string, int>("deco_3", 0),//3,0
                        new KeyValuePair<string, int>("deco_3", 0),//3,0
                        new KeyValuePair<string, int>("deco_2", 90),//2,1
                        new KeyValuePair<string, int>("deco_3", 0),//3,0
                        new KeyValuePair<string, int>("deco_3", 0),//3,0
                        new KeyValuePair<string, int>("deco_3", 0)};
                    
                    foreach (KeyValuePair<Vector3Int, int> target in insideSocketList)
                    {
                        string subPath = "Deco";
                        // target.Value is the mask, so it must stay within 0 to 15 to index this
                        // 16-entry table.
                        KeyValuePair<string, int> temp = tempSocketList[target.Value];
                        string name = temp.Key;
                        GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                        tmpObject.transform.position = target.Key;
                        // Rotation is set about the world y axis only, in world space, like the
                        // position.
                        tmpObject.transform.eulerAngles = new Vector3(0, temp.Value, 0);
                    }


                    // Corner lookup for the third pass: a single diagonal gets deco_side1 at 270,
                    // 0, 90 or 180 degrees for masks 1, 2, 4 and 8, and every combined mask gets
                    // an unrotated deco_side2.
                    tempSocketList = new List<KeyValuePair<string, int>>{
                        new KeyValuePair<string, int>("deco_side2", 0),
                        new KeyValuePair<string, int>("deco_side1", 270),//1,0
                        new KeyValuePair<string, int>("deco_side1", 0),//2,1
                        new KeyValuePair<string, int>("deco_side2", 0),//1,2
                        new KeyValuePair<string, int>("deco_side1", 90),//0,1
                        new KeyValuePair<string, int>("deco_side2", 0),//3,0
                        new KeyValuePair<string, int>("deco_side2", 0),//2,2
                        new KeyValuePair<string, int>("deco_side2", 0),//3,3
                        new KeyValuePair<string, int>("deco_side1", 180),//0,3
                        new KeyValuePair<string, int>("deco_side2", 0),//1,2
                        new KeyValuePair<string, int>("deco_side2", 0),//3,0
                        new KeyValuePair<string, int>("deco_side2", 0),//3,0
                        new KeyValuePair<string, int>("deco_side2", 0),//2,1
                        new KeyValuePair<string, int>("deco_side2", 0),//3,0
                        new KeyValuePair<string, int>("deco_side2", 0),//3,0
                        new KeyValuePair<string, int>("deco_side2", 0)};

                    foreach (KeyValuePair<Vector3Int, int> target in angleSocketList)
                    {
                        string subPath = "Deco";
                        KeyValuePair<string, int> temp = tempSocketList[target.Value];
                        string name = temp.Key;
                        GameObject tmpObject = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/" + subPath + "/" + name), root.transform.Find(subPath));
                        tmpObject.transform.position = target.Key;
                        tmpObject.transform.eulerAngles = new Vector3(0, temp.Value, 0);
                    }
                }
            }
        }

        // Reached after the build finishes, including when the map text was empty; popup._viewName
        // tells UIManager which view to hide.
        _view.SetChild2();
        MonoSingleton<UIManager>.Instance.Hide(popup._viewName,false);
        yield return null;
    }
}

/// <summary>
/// Serializable so JsonUtility can fill it; the public field names must match the keys in the map
/// JSON.
/// </summary>
[Serializable]
public class GSE_SubClass
{
    /// <summary>
    /// Prefab name, optionally followed by a space and a suffix that only tells instances apart.
    /// </summary>
    public string Name;
    /// <summary>
    /// Nine values (position, rotation and scale), each times ten.
    /// </summary>
    public List<int> Transform = new List<int>();
    /// <summary>
    /// For cart and patrol car prefabs: _moveVelo, _waitTime and _distance in that order, each
    /// times ten.
    /// </summary>
    public List<int> Option = new List<int>();
}

[Serializable]
public class GSE_MainClass
{
    /// <summary>
    /// The build reads these lists in the order plane, player, object, mission object, not in the
    /// order declared here.
    /// </summary>
    public List<GSE_SubClass> InGamePlane = new List<GSE_SubClass>();
    public List<GSE_SubClass> InGameObject = new List<GSE_SubClass>();
    public List<GSE_SubClass> InGamePlayer = new List<GSE_SubClass>();
    public List<GSE_SubClass> InGameMissionObject = new List<GSE_SubClass>();
}
