/*
 * Builds and runs an on-screen leaderboard from the score lists held by HighServiceScores. One
 * second after Start, loadingData fills a table with one row per entry and shows the player's own
 * entry in separate labels. openRanking either shows the board and submits the current score, or
 * first asks for a player name through the OnGUI text field. While the ranking camera is enabled,
 * Update scrolls the table vertically by mouse drag and slides it back inside its limits after
 * release.
 */
using UnityEngine;
using System.Collections;

public class CreateRankingDataScript : MonoBehaviour {

    public Camera rankingCamera;
    public UIDraggablePanel dpContents;
    public UILabel pageMessageLable;

    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static CreateRankingDataScript instance;

    public GameObject guiPlayer;
    public GameObject trObject;
    public Transform table;
    public UILabel useRanking;
    public UILabel useName;
    public UILabel useScore;

    public GUIText scoreText;

    /// <summary>
    /// Set by openRanking when no name is stored; OnGUI draws the name field while it is true, and
    /// the OK button clears it.
    /// </summary>
    private bool EnterUI;

    void Start()
    {
        instance = this;
        // The starting local position is the upper scroll limit, and Update also uses its absolute
        // y as the row height.
        originalPoint = table.localPosition;

        Invoke("loadingData", 1f);
    }

    //重命名
    private string playname = "Enter the user name";
    void OnGUI()
    {
        if (EnterUI)
        {
            // The field and button together take 4/7 of the screen width, centred. For a
            // 1400-pixel-wide screen, width is 800 and the button is 140, so the field spans 660
            // pixels from x = 300.
            float width = (Screen.width / 7) * 4;
            float buttonWitdh = Screen.width / 10;
            float height = Screen.height / 20;
            playname = GUI.TextField(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width - buttonWitdh, height),playname);
            if (GUI.Button(new Rect((Screen.width - width) / 2 + (width - buttonWitdh) + 10, (Screen.height - height) / 2, buttonWitdh, height), "OK"))
            {
                // The file-time prefix and underscore make each stored name distinct. The display
                // code shows Split('_')[1], so a typed name containing '_' shows only the part
                // before its first underscore.
                playname = System.DateTime.Now.ToFileTime() + "_" + playname;
                HighServiceScores.instance.myRankingName = playname;
                HighServiceScores.instance.myScore = float.Parse(scoreText.text);
                HighServiceScores.instance.saveFile();
                EnterUI = false;
            }
        }
        // Escape calls closeRanking even when the board is not open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            closeRanking();
        }
    }

    //==============滑动面板参数=====
    private Vector3 originalPoint = Vector3.zero;//面板滑动拖动起始坐标
    public GameObject mouseObject;
    private Transform mouseTransform;
    /// <summary>
    /// Set when the drag ends outside the limits; Update then slides the table back until it
    /// reaches the nearer limit.
    /// </summary>
    private bool comBack;//返回标志
    private float sumPoint_y = 0.0f;
    private float sliding_speed = 20f;

    void Update()
    {
        // All drag handling runs only while the leaderboard is open.
        if (rankingCamera.enabled)
        {
            Vector3 mousePoint = Vector3.zero;
            //滑动
            if (Input.GetMouseButtonDown(0))
            {
                mousePoint = rankingCamera.ScreenToWorldPoint(Input.mousePosition);
                // Dragging works by placing a temporary handle at the click point and parenting
                // the table under it, so moving the handle moves the table. On release the table
                // is reparented and the handle is destroyed.
                mouseTransform = ((GameObject)Instantiate(mouseObject, mousePoint, Quaternion.identity)).transform;
                mouseTransform.parent = dpContents.transform;
                table.parent = mouseTransform;
            }
            if (Input.GetMouseButton(0))
            {
                mousePoint = rankingCamera.ScreenToWorldPoint(Input.mousePosition);
                Vector3 curPoint = mouseTransform.position;
                // Only y follows the pointer, so dragging is purely vertical.
                mouseTransform.position = new Vector3(curPoint.x, mousePoint.y, curPoint.z);
            }
            if (Input.GetMouseButtonUp(0))
            {
                table.parent = dpContents.transform;
                if (mouseTransform)
                {
                    Destroy(mouseTransform.gameObject);
                }
                int countData = HighServiceScores.instance.scoreMapList.Count; 
                // Lower limit, treating ten rows as visible. With originalPoint.y = -100 and 25
                // entries, sumPoint_y = -100 + 15 * 100 = 1400.
                sumPoint_y = originalPoint.y + ((countData - 10) * Mathf.Abs(originalPoint.y));

                if (table.localPosition.y < originalPoint.y || table.localPosition.y > sumPoint_y)
                {
                    comBack = true;
                }
            }
            if (comBack)
            {
                if (table.localPosition.y < originalPoint.y)
                {
                    // Moves sliding_speed units per second and snaps to the limit once it is
                    // reached or overshot.
                    table.Translate(Vector3.up * Time.deltaTime * sliding_speed);
                    if (table.localPosition.y >= originalPoint.y)
                    {
                        comBack = false;
                        table.localPosition = originalPoint;
                    }
                }
                else if (table.localPosition.y > sumPoint_y)
                {
                    table.Translate(Vector3.down * Time.deltaTime * sliding_speed);
                    if (table.localPosition.y <= sumPoint_y)
                    {
                        comBack = false;
                        table.localPosition = new Vector3(originalPoint.x, sumPoint_y, originalPoint.z);
                    }
                }
            }
        }
    }

    //取到数据表
    internal void loadingData()
    {
        // Reads the current list at call time; this is the overload Start schedules.
        loadingData(HighServiceScores.instance.scoreMapList, HighServiceScores.instance.scoreMapList.Count, HighServiceScores.instance.myscoremap);
    }

    internal void loadingData(ArrayList scoreMapList, int countData,ScoreMap myscoremap)
    {
        // With an empty list it returns at once, leaving earlier rows and labels as they were.
        if (scoreMapList.Count <= 0) return;
        Debug.Log("              "+scoreMapList.Count);

        // Old rows are removed by their "tr" tag, so rows built from trObject need that tag to be
        // cleared.
        clearData();
        pageMessageLable.text = "Article " + countData + " the data";
        for (int i = 0; i < scoreMapList.Count; i++)
        {
            //创建榜条目
            GameObject obj = (GameObject)Instantiate(trObject);
            obj.SetActive(true);
            obj.transform.parent = table;
            obj.transform.localScale = Vector3.one;
            // Linking the row to the panel lets a drag that starts on a row scroll the panel.
            obj.GetComponent<UIDragPanelContents>().draggablePanel = dpContents;
            //取到更新控件 
            UILabel[] trlables = obj.GetComponentsInChildren<UILabel>();
            ScoreMap scoremap = (ScoreMap)scoreMapList[i];
            foreach (UILabel lable in trlables)
            {
                // Labels are matched by their child object names; a row label with any other name
                // keeps its prefab text.
                if (lable.name == "mingci")
                {
                    lable.text = scoremap.ranking.ToString();
                }
                else if (lable.name == "name")
                {
                    lable.text = scoremap.name.Split('_')[1];
                }
                else if (lable.name == "score")
                {
                    lable.text = scoremap.score.ToString();
                }
            }
        }
        //更新坐标
         table.GetComponent<UIGrid>().repositionNow = true;

         // Shows the player's own entry if present; otherwise it shows "NoRanking", the stored
         // name part and the current score text.
         if (myscoremap != null)
         {
             useRanking.text = myscoremap.ranking.ToString();
             useName.text = myscoremap.name.Split('_')[1];
             useScore.text = myscoremap.score.ToString();
         }
         else
         {
             useRanking.text = "NoRanking";
             if (HighServiceScores.instance.myRankingName != string.Empty)
             {
                 useName.text = HighServiceScores.instance.myRankingName.Split('_')[1];
             }
             else
             {
                 useName.text = string.Empty;
             }
             useScore.text = scoreText.text;
         }

    }

    //清空数据表
    void clearData()
    {
        pageMessageLable.text = string.Empty;
        // Searches the whole scene, not just the table.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("tr");
        foreach (GameObject obj in objs)
        {
            Destroy(obj);
        }
    }

    //显示排行榜页面
    internal void openRanking()
    {
        // With a stored name, the board opens and the current score is submitted. Otherwise only
        // the name prompt appears, and pressing OK saves the name and score without opening the
        // board.
        if (HighServiceScores.instance.myRankingName != null && HighServiceScores.instance.myRankingName != string.Empty)
        {
            rankingCamera.enabled = true;
            guiPlayer.SetActive(false);
            HighServiceScores.instance.AddScore(HighServiceScores.instance.myRankingName, float.Parse(scoreText.text));
        }
        else
        {
            //命名
            EnterUI = true;       
        } 
    }

    //关闭排行榜页面
    internal void closeRanking()
    {
        // Only hides the board; the rows stay until the next loadingData.
        rankingCamera.enabled = false;
        guiPlayer.SetActive(true);    
    }
}
