/*
 * Runs the level editor. It holds the brush selection set by palette clicks, builds a columns by
 * rows grid of editable squares, and copies field size, star scores, moves and tasks from UI
 * inputs into its fields and the static LevelConfig. Levels come as JSON from the server's sandbox
 * list, are loaded into the grid, and are posted back as new or updated entries. Play copies the
 * grid into LevelConfig and shows the game object. StopPlay returns to the editor, and the Space
 * key toggles between them.
 */
using System;using System.Collections;using System.Collections.Generic;using UnityEngine;using SimpleJSON;public class LevelConstructor : MonoBehaviour{	public LevelController levelController;	public GameObject game;	public GameObject constructor;			public ElementColor selectedElementColor;	public MatchShape selectedMatchShape;	public SquareType selectedSquareType;	public ObstacleType selectedDownObstacleType;	public ObstacleType selectedTopObstacleType;	public int level;
	public int chapter;	public string levelName;	public UIInput levelNameInput;	public int enableColors;	public UILabel enableColorsInput;	public UILabel levelId;	public int columns;	public int rows;	public UISlider columnsSlider;	public UISlider rowsSlider;	public UIInput columnsInput;	public UIInput rowsInput;	public UIInput onestarInput;	public UIInput twostarsInput;	public UIInput threestarsInput;	public UIInput movesInput;
	/// <summary>
	/// levelConstructorSquares is indexed [column, row] and rebuilt by GenGrid. Save and Play walk
	/// it row by row.
	/// </summary>
	public List<Task> tasks;	public List<LevelConstructorTask> levelConstructorTasks;		public LevelConstructorSquare levelConstructorSquarePref;	public LevelConstructorSquare[,] levelConstructorSquares;		public UISprite bg;	public Transform squareField;
	/// <summary>
	/// currentLevel is null for a level that has never been saved. GenGrid reads cells from it, and
	/// Save uses it to choose update over create.
	/// </summary>
	public Level currentLevel;	public List<Level> levels;	public LevelConstructorLoadSelection levelConstructorLoadSelection;		public LevelConstructorErrorPopUp levelConstructorErrorPopUp;
	/// <summary>
	/// init makes the next GenGrid ignore currentLevel and build blank cells, and GenGrid clears it
	/// again. ChangeLevel and ChangeChapter refresh the dropdown because it filters on both values.
	/// Empty input keeps the previous value.
	/// </summary>
	public bool playmode;	public bool init;	public void ChangeLevel(string s)	{		if(s != string.Empty)		{ 			level = int.Parse(s);		}		levelConstructorLoadSelection.Refresh();	}	public void ChangeOneStar(string s)	{		if(s != string.Empty)		{ 			LevelConfig.oneStarScore = int.Parse(s);		}	}
	/// <summary>
	/// Star scores and moves go straight into the static LevelConfig, which Play checks and Save
	/// reads.
	/// </summary>
	public void ChangeTwoStars(string s)	{		if(s != string.Empty)		{ 			LevelConfig.twoStarsScore = int.Parse(s);		}	}	public void ChangeThreeStars(string s)	{		if(s != string.Empty)		{ 			LevelConfig.threeStarsScore = int.Parse(s);		}	}	public void ChangeMoves(string s)	{		if(s != string.Empty)		{ 			LevelConfig.turns = int.Parse(s);		}	}
	/// <summary>
	/// The colors input counts from 2, so an entry of 4 gives enableColors 6. LoadLevel writes the
	/// value back minus 2.
	/// </summary>
	public void ChangeChapter(string s)	{		if(s != string.Empty)		{ 			chapter = int.Parse(s);		}		levelConstructorLoadSelection.Refresh();	}	public void ChangeEnableColors()	{		enableColors = 2 + int.Parse(enableColorsInput.text);	}	public void ChangeLevelName(string levelname)	{		levelName = levelname;	}
	/// <summary>
	/// Slider values from 0 to 1 map to 0 to 9 cells by truncation, so 0.55 gives 4. Typed sizes
	/// move the slider to size/9. ChangeSizeField ends in Init, which rebuilds the grid.
	/// </summary>
	public void ChangeSizeColumns(float cSlider = 0)	{		columns = (int)(cSlider*9);		columnsInput.value = columns.ToString();	}	public void ChangeSizeRow(float rSlider = 0)	{		rows = (int)(rSlider*9);		rowsInput.value = rows.ToString();	}	public void ChangeSizeField(string col = "", string row = "")	{		if(col != null && col != string.Empty)
		{ 			columns = int.Parse(col);			columnsSlider.value = (float)columns/9;		}		if(row != null && row != string.Empty)		{ 			rows = int.Parse(row);			rowsSlider.value = (float)rows/9;		}						Init();	}	public void Init()	{
		// With init set, resizing builds blank Random cells even when a level is loaded, so the
		// old layout is discarded.
		init = true;
		// BaseConfigInit runs first so LevelConfig has the size and square size before cells are
		// placed. The background is 35 units larger than the cells, so 7 columns of 100 gives
		// width 735.
		BaseConfigInit();		Help.CleanGameField(squareField);				GenGrid();	}	public void GenGrid()	{		bg.width = (int)(columns*LevelConfig.squareSize.x)+35;		bg.height = (int)(rows*LevelConfig.squareSize.y)+35;
		// Cell data is a flat row-major list indexed c + r*columns. Cell (2,1) with 7 columns
		// reads entry 9. Each list needs columns*rows names that Enum.Parse accepts.
		levelConstructorSquares = new LevelConstructorSquare[columns,rows];		for(int c = 0; c < columns; c++)		{			for(int r = 0; r < rows; r++)			{				if(currentLevel != null && init != true)				{					CreateSquare(c,r,																	(ElementColor)Enum.Parse(typeof(ElementColor),currentLevel.data.elementColors[c+r*columns]),																	(SquareType)Enum.Parse(typeof(SquareType),currentLevel.data.squareTypes[c+r*columns]),																	(MatchShape)Enum.Parse(typeof(MatchShape),currentLevel.data.matchShapes[c+r*columns]),																	(ObstacleType)Enum.Parse(typeof(ObstacleType),currentLevel.data.obstacleTypesDown[c+r*columns]),																	(ObstacleType)Enum.Parse(typeof(ObstacleType),currentLevel.data.obstacleTypesTop[c+r*columns]));				}				else
				{
					CreateSquare(c,r,ElementColor.Random,SquareType.None,MatchShape.None,ObstacleType.None,ObstacleType.None);				}			}		}		init = false;	}	public void CreateSquare(int x, int y, ElementColor color = ElementColor.Random, SquareType squareType = SquareType.None, MatchShape matchShape = MatchShape.None, ObstacleType obstacleTypeDown = ObstacleType.None, ObstacleType obstacleTypeTop = ObstacleType.None)	{
		// Each square is parented to squareField, which Help.CleanGameField empties before every
		// rebuild, and is registered at [x,y].
		LevelConstructorSquare newSquare = Instantiate(levelConstructorSquarePref); 		newSquare.transform.parent = squareField;		newSquare.transform.localPosition = Help.getLocalPosition(x,y); 		newSquare.transform.localScale = Vector3.one;		newSquare.name = "element_"+x+"_"+y;		newSquare.column = x;		newSquare.row = y;		newSquare.squareType = squareType;		newSquare.obstacleDown.obstacleType = obstacleTypeDown;		newSquare.obstacleDown.Init();		newSquare.obstacleTop.obstacleType = obstacleTypeTop;		if(newSquare.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || newSquare.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr)
		{
			// The editor preview always uses 8 colors and 100 by 100 squares. Play and Save use
			// enableColors instead.
			newSquare.obstacleTop.hp = 5;		}		else
		{			newSquare.obstacleTop.hp = 0;		}		newSquare.obstacleTop.Init();		newSquare.levelConstructorElement.elementColor = color;					newSquare.levelConstructorElement.matchShape = matchShape;		newSquare.levelConstructorElement.Init();						levelConstructorSquares[x,y] = newSquare;	}	public void BaseConfigInit()	{		LevelConfig.columns = columns;			LevelConfig.rows = rows;			LevelConfig.enableColors = 8;		LevelConfig.squareSize = new Vector2(100,100); 	}
	/// <summary>
	/// Start fetches the level list at once. Load waits for the GET, then parses the response as a
	/// JSON array.
	/// </summary>
	public void Start()	{		StartCoroutine(Load());	}	public IEnumerator Load(bool save = false)	{		string url = GlobalConfig.serverurl + "/api/GameLevels/listSandbox";
		WWW www = new WWW(url);
		yield return www;
		string json = www.text;
		// result keeps the raw response split on commas and newlines.
		result = json.Split(',','\n');
		JSONNode node = JSON.Parse(www.text);
		levels = new List<Level>();
		foreach (var level in node.AsArray)
		{
			// Each array element is turned back into text so JsonUtility can deserialize it into a
			// Level.
			Level newLevel = JsonUtility.FromJson<Level>(level.ToString());
			levels.Add(newLevel);
		}  
		// The dropdown is refreshed so it lists the newly fetched levels.
		levelConstructorLoadSelection.Refresh();
	}
	public string[] result;
	public void SaveAsNew()	{
		if(CheckForErrors())
		{
			return;
		}     
		// A name already used by any fetched level blocks saving as new.
		foreach(Level t in levels)
		{
			if(t.name == levelName)
			{
				InitPopUp("Level name is already exist");
				return;
			}
		}
       // Clearing currentLevel makes Save post to createNew without an id.
       currentLevel = null;
       StartCoroutine(Save()); 	}
	public void SaveAsOld()	{   
		if(CheckForErrors())
		{
			return;
		}
       // A level with no id, or none at all, goes through SaveAsNew and its duplicate-name check.
       if(currentLevel == null || currentLevel.id == 0)		{			SaveAsNew();		}else		{	    	StartCoroutine(Save()); 		}	}	private IEnumerator Save()
	{          Data myData = new Data();
		myData.columns = columns;
		myData.rows = rows;
		// At least 6 colors are stored, even when enableColors is lower.
		myData.enableColors = Mathf.Max(6,enableColors);
		myData.turns = LevelConfig.turns;
		myData.oneStarScore = LevelConfig.oneStarScore;
		myData.twoStarsScore = LevelConfig.twoStarsScore;
		myData.threeStarsScore = LevelConfig.threeStarsScore;                 myData.tasks.AddRange(tasks);
                 // Rows are the outer loop, which matches the c + r*columns indexing GenGrid uses
                 // when loading.
                 for (int r = 0; r < rows; r++)		{ 			for (int c = 0; c < columns; c++)			{               myData.elementColors.Add(levelConstructorSquares[c, r].levelConstructorElement.elementColor.ToString());               myData.matchShapes.Add(levelConstructorSquares[c, r].levelConstructorElement.matchShape.ToString());
               myData.squareTypes.Add(levelConstructorSquares[c, r].squareType.ToString());               myData.obstacleTypesDown.Add(levelConstructorSquares[c, r].obstacleDown.obstacleType.ToString());               myData.obstacleTypesTop.Add(levelConstructorSquares[c, r].obstacleTop.obstacleType.ToString());            }        }       
         string url = GlobalConfig.serverurl + "/api/GameLevels/createNew";
         WWWForm form = new WWWForm();
         // An existing level sends its id and uses the update endpoint.
         if (currentLevel!=null)
         {             form.AddField("id", currentLevel.id.ToString());
             url = GlobalConfig.serverurl + "/api/GameLevels/updateExisting";
         }
         form.AddField("name", levelName);
         form.AddField("level", level);
         form.AddField("chapter", chapter);         string json = JsonUtility.ToJson(myData);  
         form.AddField("data", json);

         UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url, form);         yield return www.Send();
      Debug.Log(www.downloadHandler.text);          var node = JSON.Parse(www.downloadHandler.text);
         // The response becomes currentLevel, so later saves update that id. The list is then
         // fetched again.
         currentLevel = JsonUtility.FromJson<Level>(node.ToString());
         StartCoroutine(Load(true));	}
	public void LoadLevel(Level lvl)	{		currentLevel = lvl;		levelId.text = "id : "+lvl.id.ToString();
		columns = lvl.data.columns;		rows = lvl.data.rows;        columnsInput.text = columns.ToString();        rowsInput.text = rows.ToString();        columnsSlider.value = (float)columns/9;
        rowsSlider.value = (float)rows/9;		levelNameInput.value = lvl.name;		enableColors = lvl.data.enableColors; 		enableColorsInput.text = (lvl.data.enableColors-2).ToString(); 		for(int i = 0; i < lvl.data.tasks.Count; i++)
		{
			// Level tasks are copied by index into the editor's fixed task slots. Slots beyond the
			// level's count are reset to empty tasks. Each slot's view is then refreshed.
			tasks[i] = lvl.data.tasks[i];
			levelConstructorTasks[i].UpdateTaskVision();
		}		for(int i = lvl.data.tasks.Count; i < tasks.Count; i++)
		{
			tasks[i] = new Task();
			levelConstructorTasks[i].UpdateTaskVision();
		}
        onestarInput.value = lvl.data.oneStarScore.ToString();
        twostarsInput.value = lvl.data.twoStarsScore.ToString();
        threestarsInput.value = lvl.data.threeStarsScore.ToString();
        // Star scores must rise strictly and be nonzero. For example, 100/200/300 passes, while
        // 200/200/300 fails at the first check.
        movesInput.value = lvl.data.turns.ToString();        Help.CleanGameField(squareField);		GenGrid();	}	public void Play()	{		if(LevelConfig.oneStarScore == 0 || LevelConfig.oneStarScore >= LevelConfig.twoStarsScore)		{			InitPopUp("One star score can't be 0 or lower than two stars");			return;		}		else
		if(LevelConfig.twoStarsScore == 0 || LevelConfig.twoStarsScore >= LevelConfig.threeStarsScore)		{			InitPopUp("Two stars score can't be 0 or lower than three stars");			return;		}		else		if(LevelConfig.threeStarsScore == 0)		{			InitPopUp("Three stars score can't be 0");			return;		}		else		if(LevelConfig.turns == 0)		{			InitPopUp("Moves can't be 0");			return;		}
		// check=true skips the chapter, level and name checks, so testing needs only a field of at
		// least 5 by 5.
		if(CheckForErrors(true))		{			return;		}		playmode = true;		constructor.SetActive(false);		game.SetActive(true);		Help.CleanGameField(squareField);
		LevelConfig.columns = columns;		LevelConfig.rows = rows;		LevelConfig.enableColors = Mathf.Max(6,enableColors);		LevelConfig.squareSize = new Vector2(100,100);
		// Fresh lists are filled in the same row-major order Save uses, and the game reads them
		// from LevelConfig.
		LevelConfig.elementColors = new List<string>();		LevelConfig.matchShapes = new List<string>();		LevelConfig.squareTypes = new List<string>();		LevelConfig.obstacleTypesDown = new List<string>();		LevelConfig.obstacleTypesTop = new List<string>();		LevelConfig.tasks = new List<Task>();
		for (int r = 0; r < rows; r++)
		{ 			for (int c = 0; c < columns; c++)
			{				LevelConfig.elementColors.Add(levelConstructorSquares[c, r].levelConstructorElement.elementColor.ToString());
				LevelConfig.matchShapes.Add(levelConstructorSquares[c, r].levelConstructorElement.matchShape.ToString());
				LevelConfig.squareTypes.Add(levelConstructorSquares[c, r].squareType.ToString());				LevelConfig.obstacleTypesDown.Add(levelConstructorSquares[c, r].obstacleDown.obstacleType.ToString());				LevelConfig.obstacleTypesTop.Add(levelConstructorSquares[c, r].obstacleTop.obstacleType.ToString());
			}		}		LevelConfig.tasks.AddRange(tasks);		levelController.score = 0;		levelController.UpdateScore();		levelController.Init();
        // StopPlay stops tweens and the controller's coroutines and copies the LevelConfig cell
        // lists into currentLevel. GenGrid then rebuilds the editor grid from them, since init is
        // false.
        levelController.DragBlocked = false;	}	public void StopPlay()	{		playmode = false;		iTween.Stop();		constructor.SetActive(true);		game.SetActive(false);		Help.CleanGameField(squareField);
		levelController.StopAllCoroutines();
		currentLevel.data.elementColors = LevelConfig.elementColors;
		currentLevel.data.matchShapes = LevelConfig.matchShapes;
		currentLevel.data.squareTypes = LevelConfig.squareTypes;
		currentLevel.data.obstacleTypesDown = LevelConfig.obstacleTypesDown;
		currentLevel.data.obstacleTypesTop = LevelConfig.obstacleTypesTop;		GenGrid();
		levelController.squaresController.Clear();
		// F1, F2 and F3 set the time scale to 0, 0.25 and 1, so play can be paused or slowed for
		// inspection.
		PoolObjects.main.Clear();	}	public void PressF1()	{		Time.timeScale = 0;	}	public void PressF2()	{		Time.timeScale = 0.25f;	}
	public void PressF3()	{		Time.timeScale = 1;	}	public bool CheckForErrors(bool check = false)
	{
		// Only the checks that Play skips depend on check. The size checks always apply.
		if(chapter == 0 && !check)
		{
			InitPopUp("Chapter can't be 0");
			return true;
		}
		if(level == 0 && !check)
		{
			InitPopUp("Level can't be 0");
			return true;
		}		if(columns < 5)		{			InitPopUp("Columns can't be lower than 5");			return true;		}
		if(rows < 5)
		{
			InitPopUp("Rows can't be lower than 5");
			return true;
		}
		if(levelName == string.Empty  && !check)
		{
			InitPopUp("Write level Name");
			return true;
		}
		// The error dialog gets an empty second label, so only the Ok button is shown.
		return false;	}	public void InitPopUp(string text)	{
		// Space switches between editing and play mode.
		levelConstructorErrorPopUp.gameObject.SetActive(true);		levelConstructorErrorPopUp.Init("Error",text,"Ok",string.Empty);	}	public void Update()	{		if(Input.GetKeyDown(KeyCode.Space))		{			if(playmode)			{				StopPlay();			}			else			{				Play();			}        }	}}
