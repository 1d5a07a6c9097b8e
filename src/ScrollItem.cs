/*
 * Fills one page of stage buttons in the stage selector and starts the chosen stage. ScrollList
 * assigns a page number through SetData. Each child button then shows lock, unlock or cleared art
 * based on the player's star list. A click turns page and slot into a one-based stage number and
 * passes it to the scene loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItem : MonoBehaviour
{
    /// <summary>
    /// Page number this item shows. -1 marks it as unassigned, which ScrollList relies on when it
    /// pools and looks up items.
    /// </summary>
    private int _index = -1;

	// Use this for initialization
	void Start ()
    {
        for(int i=0;i<Consts.MetaInfo.scrollItemCount;i++)
        {
            // Copied on each iteration so each listener keeps its own slot rather than the loop's
            // final value.
            int index = i;
            Button button = transform.GetChild(i).GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
                {
                    OnClick(button.gameObject, index);
                });
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void SetData(int index)
    {
        if (_index != index)
        {
            _index = index;
        }

        if (_index != -1)
        {
            for (int i = 0; i < Consts.MetaInfo.scrollItemCount; i++)
            {
                Image image = transform.GetChild(i).GetComponent<Image>();
                Consts.UserInfo userInfo = MainManager.Instance.GetUserInfo();

                // Global stage index. With 6 items per page, page 2 slot 3 gives 15, which is
                // labelled 16.
                int stageIndex = _index * Consts.MetaInfo.scrollItemCount + i;

                if (stageIndex >= MainManager.Instance.GetStageCount())
                {
                    image.gameObject.SetActive(false);
                }
                else
                {
                    image.gameObject.SetActive(true);

                    // starList holds one entry per cleared stage, so indices past its count are
                    // locked and the index equal to its count is the next playable stage.
                    if (stageIndex > userInfo.starList.Count)
                    {
                        image.gameObject.GetComponent<Button>().interactable = false;

                        // The debug flag makes the button clickable again but leaves the lock
                        // sprite in place.
                        if (Consts.MetaInfo.debugStageOpen)
                        {
                            image.gameObject.GetComponent<Button>().interactable = true;
                        }

                        image.sprite = Resources.Load<Sprite>("Sprites/00_main/stage_lock");
                    }
                    else
                    {
                        image.gameObject.GetComponent<Button>().interactable = true;

                        if (stageIndex == userInfo.starList.Count)
                        {
                            image.sprite = Resources.Load<Sprite>("Sprites/00_main/stage_unlock");
                        }
                        else
                        {
                            // The sprite suffix is the star count minus one, so 2 stars loads
                            // stage_clear1.
                            image.sprite = Resources.Load<Sprite>("Sprites/00_main/stage_clear" + (userInfo.starList[stageIndex] - 1));
                        }
                    }

                    Text text = image.transform.GetChild(0).GetComponent<Text>();
                    text.text = (stageIndex + 1).ToString();
                }
            }
        }
    }

    public int GetIndex()
    {
        return _index;
    }

    protected void OnClick(GameObject go, int btnIndex)
    {
        int stageIndex = _index * Consts.MetaInfo.scrollItemCount + btnIndex;
        Debug.Log(stageIndex + 1);



        if (Consts.MetaInfo.debugRecord)
        {
            SceneLoader.Instance.SceneLoad(GameScene.GetScenePath(), stageIndex + 1, GameMode.GM_MULTI);
        }
        else
        {
            SceneLoader.Instance.SceneLoad(GameScene.GetScenePath(), stageIndex + 1, GameMode.GM_STAGE);
        }
    }
}
