/*
 * Fills the more-games screen each time it is enabled. It takes 12 shuffled icons and six image
 * paths from MoreManager, loads the background and button images, and gives each of the 12
 * MoreButton slots a package and an icon. Installed games are faded and show the got-it badge.
 * Escape returns to the main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMoregames : MonoBehaviour
{

    [SerializeField]
    private Image _imgBg;

    [SerializeField]
    private Image _imgClose;

    [SerializeField]
    private Image _imgMore;

    [SerializeField]
    private Image _imgStart;

    [SerializeField]
    private MoreButton[] _moreBtns;

    private void OnEnable()
    {
        MonoSingleton<AdaptManager>.Instance.SendHideMidAd();

        // getIconlist writes exactly 12 entries, one per button. It leaves this array empty when
        // MoreManager is not ready, so the screen should be enabled only after isMoreViewOk
        // returns true.
        MoreManager.IconInfo[] _IconInfo = new MoreManager.IconInfo[12];

        MoreManager.MoreEtcImgInfo _MoreEtcImgInfo;
        _MoreEtcImgInfo = new MoreManager.MoreEtcImgInfo();

        // 디바이스 기기 및 플레이 모드 따라서 동적 할당
        Vector2 screensize = new Vector2(Screen.width, Screen.height);

        // Each layout table has two entries indexed by the m_cScreen value: 0 for _row and 1 for
        // _col.
        float[] x_left_rate = { 0.03f, 0.047f };
        float[] y_top_rate = { 0.03f, 0.047f };
        float[] y_title_rate = { 0.25f, 0.164f };
        float[] y_back_rate = { 0.027f, 0.02f };
        float[] x_start_offset = { 0f, 0f };
        float[] y_start_offset = { 0f, 0f };
        float[] width_margin_rate = { 0.159f, 0.328f };
        float[] height_margin_rate = { 0.285f, 0.179f };
        float[] icon_width_rate = { 0.14f, 0.25f };
        float[] icon_height_rate = { 0.25f, 0.14f };
        // Both layouts hold 12 icons, 2 by 6 or 4 by 3, so _moreBtns needs at least 12 elements.
        int[] cnt_x = { 2, 4 };
        int[] cnt_y = { 6, 3 };

        int id = (int)MoreManager.Instance.m_cScreen;

        MoreManager.Instance.getIconlist(ref _IconInfo, ref _MoreEtcImgInfo);

        Utils.loadTextureFromFile(ref _imgBg, _MoreEtcImgInfo.strBackgroundfile);

        float widthratio = screensize.x / _imgBg.mainTexture.width;
        float heightratio = screensize.y / _imgBg.mainTexture.height;
        float baseratio = widthratio < heightratio ? widthratio : heightratio;

        int cnt = 0;
        // The outer loop counts to cnt_x and the inner loop to cnt_y, and y + x * cnt_x visits
        // every icon index once. In the _col layout, with cnt_x 4, y 1 and x 2 read icon 9 while
        // cnt is 5.
        for (int y = 0; y < cnt_x[id]; y++)
        {
            for (int x = 0; x < cnt_y[id]; x++)
            {
                float x_offset = screensize.x * x_left_rate[id] + screensize.x * x_start_offset[id] + screensize.x * width_margin_rate[id] * x + screensize.x * icon_width_rate[id] * 0.5f;
                float y_offset = screensize.y * y_title_rate[id] + screensize.y * y_start_offset[id] + screensize.y * height_margin_rate[id] * y + screensize.x * icon_height_rate[id] * 0.5f;

                Utils.loadTextureFromFile(ref _moreBtns[cnt]._imgShadow, _MoreEtcImgInfo.strBtnbackfile);

                //아이콘 9:16 기기의 경우, 이미지 크기를 조정하지 않으면 에러가 발생
                _moreBtns[cnt]._imgShadow.SetNativeSize();

                _moreBtns[cnt].packageInfo = _IconInfo[y + x * cnt_x[id]].strPackage;
                Utils.loadTextureFromFile(ref _moreBtns[cnt]._imgIcon, _IconInfo[y + x * cnt_x[id]].strImgfile);

                _moreBtns[cnt]._imgIcon.SetNativeSize();

                if (_IconInfo[y + x * cnt_x[id]].nExist == MoreManager.MOBI_EXIST._exist)
                {
                    // Installed games are drawn at alpha 75/255, about 0.29.
                    _moreBtns[cnt]._imgIcon.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 75f / 255f);
                }
                else
                {
                    _moreBtns[cnt]._imgIcon.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
                }

                if (_IconInfo[y + x * cnt_x[id]].nExist == MoreManager.MOBI_EXIST._exist)
                {
                    _moreBtns[cnt]._imgGotIt.enabled = true;

                    Utils.loadTextureFromFile(ref _moreBtns[cnt]._imgGotIt, _MoreEtcImgInfo.strGotitfile);

                    _moreBtns[cnt]._imgGotIt.SetNativeSize();
                }
                else
                {
                    _moreBtns[cnt]._imgGotIt.enabled = false;
                }


                cnt++;
            }
        }

        Utils.loadTextureFromFile(ref _imgClose, _MoreEtcImgInfo.strXbtnfile);

        Utils.loadTextureFromFile(ref _imgMore, _MoreEtcImgInfo.strMorebtnfile);

        Vector2 backpos = new Vector2(screensize.x * x_left_rate[id], screensize.y * y_back_rate[id]);

        Utils.loadTextureFromFile(ref _imgStart, _MoreEtcImgInfo.strStartbtnfile);

        Vector2 startpos = new Vector2(screensize.x - screensize.x * y_top_rate[id] - _imgStart.rectTransform.sizeDelta.x * 0.5f, screensize.y * y_back_rate[id] + _imgStart.rectTransform.sizeDelta.y * 0.5f);

    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleton<SceneLoader>.Instance.SceneLoad(MainScene.GetScenePath(), 0, GameMode.GM_STAGE);
        }
    }
}
