/*
 * Each pooled board piece keeps its grid place, lists itself in LevelController.main's per-color
 * lists and reacts to drag and booster input. Dragging onto an orthogonal neighbor exchanges both
 * pieces' squares and tweens them. Switching then records special-piece combos as DestrEvents,
 * looks for new matches and swaps back when nothing happened. BestMatch reads the elementWeight
 * filled by square.AddElementWeight to pick a match's shape, and MatchElementDestr destroys the
 * matched pieces. Destr starts Destroying, which scores the piece and then keeps it as an upgraded
 * piece or returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Element : MonoBehaviour {
	//Изменения в основых переменных

	public PoolObject 		  poolObject;
	public Square  			  square;
	public ElementWeight 	  elementWeight;
	public ElementColor 	  elementColor;     
	public MatchShape   	  matchShape;
	public MatchShape   	  nextMatchShape;
	public MatchShape   	  controllerShape;
	public Square  			  neighborSquare;    
	public Element  		  switchElement; 
	public ComboType  		  comboType;   

	//Дополнительные для логики 

	public UISprite 		  spr;
	public ScoreLabel 		  scoreLabel;
	public ElementEvent 	  elementEvent;
	public bool 			  swap;
	/// <summary>
	/// Color under which this element was last added to a LevelController color list.
	/// ElementColorRemove uses it rather than elementColor, so the right list is cleaned up after
	/// the color changes, as when Init turns a Bomb into DontMatch.
	/// </summary>
	public ElementColor 	  listedColor;
	public int 				  hp;
	public int 				  blastHit;
	public int 				  obstacleScore;
	/// <summary>
	/// Elements gathered by MatchElementDestr, starting with this one; CheckForNextMatch later
	/// walks it to hand an upgrade to another member.
	/// </summary>
	public List<Element>      list;
	/// <summary>
	/// Read by Destroying only when Help.getMultiplier returns 0: 1 gives multiplier 1, 200 and 400
	/// are added to the score with multipliers 3 and 4, and any other nonzero value is added with
	/// multiplier 1.
	/// </summary>
	public int 				  scoreforcombo;
	/// <summary>
	/// When true at the end of Destroying, the element stays on the board in the OnSpawn state
	/// instead of going back to the pool.
	/// </summary>
	public bool 		      nextbool;


	/// <summary>
	/// The sprite name is picked before a Bomb's color is switched to DontMatch, so the sprite
	/// still uses the original color. With block true the element is kept out of the color lists.
	/// </summary>
	public void Init(bool block = false){
		if (comboType == ComboType.Package) {
			this.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
		spr.spriteName = Help.ChangeElementSprite (elementColor, matchShape, comboType);
		spr.color = new Color32 (255, 255, 255, 255);
		if (this.matchShape == MatchShape.Bomb) {
			elementColor = ElementColor.DontMatch;
		}
		if (!block) {
			ElementColorAdd ();
		}
	}

	/// <summary>
	/// Always removes the previous listing first, so repeated calls don't list the element twice.
	/// Colors outside the six cases, such as BlackGrille or DontMatch, join no list, but
	/// listedColor is still updated so the next remove does nothing.
	/// </summary>
	public void ElementColorAdd(){
		ElementColorRemove ();
		switch (elementColor) {
		case ElementColor.Red:
			LevelController.main.colors[(int)ElementColor.Red].els.Add (this);
			break;
		case ElementColor.Orange:
			LevelController.main.colors[(int)ElementColor.Orange].els.Add (this);
			break;
		case ElementColor.Yellow:
			LevelController.main.colors[(int)ElementColor.Yellow].els.Add (this);
			break;
		case ElementColor.Green:
			LevelController.main.colors[(int)ElementColor.Green].els.Add (this);
			break;
		case ElementColor.Blue:
			LevelController.main.colors[(int)ElementColor.Blue].els.Add (this);
			break;
		case ElementColor.Purple:
			LevelController.main.colors[(int)ElementColor.Purple].els.Add (this);
			break;
		}
		listedColor = elementColor;
	}

	public void ElementColorRemove(){
		switch (listedColor){
		case ElementColor.Red:
			LevelController.main.colors[(int)ElementColor.Red].els.Remove (this);
			break;
		case ElementColor.Orange:
			LevelController.main.colors[(int)ElementColor.Orange].els.Remove (this);
			break;
		case ElementColor.Yellow:
			LevelController.main.colors[(int)ElementColor.Yellow].els.Remove (this);
			break;
		case ElementColor.Green:
			LevelController.main.colors[(int)ElementColor.Green].els.Remove (this);
			break;
		case ElementColor.Blue:
			LevelController.main.colors[(int)ElementColor.Blue].els.Remove (this);
			break;
		case ElementColor.Purple:
			LevelController.main.colors[(int)ElementColor.Purple].els.Remove (this);
			break;
		}
	}

	/// <summary>
	/// Pooled objects are reused, so the scale set for Package pieces or left by the shrink tweens
	/// is reset, and the element leaves its color list when deactivated.
	/// </summary>
	public void OnDisable(){
		this.transform.localScale = Vector3.one;
		ElementColorRemove ();
	}
		

	//Основные трюки с перемещениями анимация и логика

	public void Release(){
		if (LevelController.main.dragBlocked) {
			return;
		}
		// At most one branch runs per tap: the spatula works on any piece but BlackGrille, the
		// tongs only on BlackGrille. The level number sent is (chapter - 1) * 15 + level; for
		// example, chapter 3, level 4 gives 34.
		if (LevelController.main.lollipop && elementColor != ElementColor.BlackGrille) {

			var p = new DevToDev.CustomEventParams ();
			p.AddParam ("Booster_Name", "Spatula");
			p.AddParam ("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
			DevToDev.Analytics.CustomEvent ("Booster_Used", p);

			GlobalConfig.booster (1,-1);
			// Blocks further input while the booster effect plays; the Lollipop coroutine then
			// restarts matching.
			LevelController.main.DragBlocked = true;
			BoosterController.main.Lollipop (square.column, square.row);
			StartCoroutine (Lollipop ());	
		}
		if (LevelController.main.teeth && elementColor == ElementColor.BlackGrille) {
			var p = new DevToDev.CustomEventParams ();
			p.AddParam ("Booster_Name", "Tongs");
			p.AddParam ("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
			DevToDev.Analytics.CustomEvent ("Booster_Used", p);

			GlobalConfig.booster (4, -1);
			LevelController.main.DragBlocked = true;
			BoosterController.main.Potholder (square.column, square.row);
			StartCoroutine (Lollipop ());	
		}
	}

	/// <summary>
	/// Waits 0.8 s, then destroys this piece with goal credit and clears chocolate on its square
	/// before StartMatch(false) resumes the board.
	/// </summary>
	private IEnumerator Lollipop(){
		yield return new WaitForSeconds (0.8f);
		LevelController.main.fxController.Spawn(0,square.column,square.row,Help.getScoreColor(elementColor));
		elementEvent = ElementEvent.OnDestroy;
		Destr (true);
		square.DestrChocolate();
		Debug.Log ("Press");
		LevelController.main.StartMatch (false);
	}

	public void DragStart(){
		// Drag input is ignored while a tap booster is armed. Otherwise this becomes the dragged
		// piece, unless input is blocked.
		if (LevelController.main.lollipop || LevelController.main.teeth) {
			return;
		}
		if (!LevelController.main.DragBlocked) {
			LevelController.main.switchElement = this;
		}
	}

	public void DragOver(){
		if (LevelController.main.lollipop || LevelController.main.teeth) {
			return;
		}
		// Swaps only when a different piece is being dragged and it sits directly left, right,
		// above or below this one; diagonal pieces never swap.
		if (LevelController.main.switchElement != null && !LevelController.main.DragBlocked && LevelController.main.switchElement != this) {
			if ((square.squareNeighbor.left == LevelController.main.switchElement.square) ||
				(square.squareNeighbor.right == LevelController.main.switchElement.square) ||
				(square.squareNeighbor.down == LevelController.main.switchElement.square)  ||
				(square.squareNeighbor.top == LevelController.main.switchElement.square)) {
				Swap ();
			}
		}
	}

	/// <summary>
	/// Squares are exchanged before the tweens start, so each piece moves to its new square's
	/// position. The superhand booster spends one charge of booster 0 per swap.
	/// </summary>
	public void Swap(){
		if (LevelController.main.superhand) {
			
			var p = new DevToDev.CustomEventParams ();
			p.AddParam ("Booster_Name", "Swap");
			p.AddParam ("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
			DevToDev.Analytics.CustomEvent ("Booster_Used", p);

			GlobalConfig.booster (0,-1);
		}
		LevelController.main.draggedElement = this;
		LevelController.main.match3multiplier = 0;
		LevelController.main.swap = true;
		switchElement = LevelController.main.switchElement;
		neighborSquare = switchElement.square;
		switchElement.square = this.square;
		this.square = neighborSquare;
		switchElement.square.element = switchElement;
		square.element = this;
		LevelController.main.DragBlocked = true;
		swap = true;
		Move (square.transform.localPosition, 1, 0, "EndMove");
		switchElement.Move (switchElement.square.transform.localPosition, 1, 0, "EndMove");
	}

	public void EndSwap(){
		swap = false;
		StartCoroutine (Switching ());
	}

	/// <summary>
	/// Decides whether the swap is kept, and under superhand every swap stays. Two special pieces
	/// swapped together where either is a Bomb or BigT are recorded as one DestrEvent with both
	/// shapes, and their shapes are cleared. In that case weights are not recomputed. This first
	/// check skips BlackGrille pieces.
	/// </summary>
	IEnumerator Switching(){
		bool backMove = false;
		bool bomb = false;
		DestrEvent de = new DestrEvent ();

		if (!LevelController.main.superhand && elementColor != ElementColor.BlackGrille && switchElement.elementColor != ElementColor.BlackGrille) {
			if (matchShape == MatchShape.Bomb || matchShape == MatchShape.BigT || switchElement.matchShape == MatchShape.Bomb || switchElement.matchShape == MatchShape.BigT) {
				de.second = this;
				bomb = true;
				de.main = switchElement;
				de.firstMatch = matchShape;
				de.secondMatch = switchElement.matchShape;
				backMove = true;
				switchElement.matchShape = MatchShape.None;
				matchShape = MatchShape.None;
			}
		}

		// Any other pair of special pieces is recorded the same way, but new matches are still
		// looked for afterwards.
		if (!LevelController.main.superhand && switchElement.matchShape != MatchShape.None && matchShape != MatchShape.None && !bomb) {
			de.second = this;
			de.main = switchElement;
			de.firstMatch = matchShape;
			de.secondMatch = switchElement.matchShape;
			backMove = true;
			switchElement.matchShape = MatchShape.None;
			matchShape = MatchShape.None;
		}
			
		// Both squares' neighbor data is recomputed at the new places before BestMatch reads it.
		if (!bomb) {
			square.AddElementWeight ();
			switchElement.square.AddElementWeight ();
			nextMatchShape = BestMatch ();
			switchElement.nextMatchShape = switchElement.BestMatch ();
		} 

		if (de.main != null) {
			LevelController.main.destrEvents.Add (de);
		}
		if (nextMatchShape != MatchShape.None) {
			MatchElementDestr ();
			backMove = true;
		} else if (de.main != null) {
			square.Destr (false,true);
		}
		if (switchElement.nextMatchShape != MatchShape.None) {
			switchElement.MatchElementDestr ();
			backMove = true;
		} 

		// With no match and no combo the pieces trade squares back; this piece's tween ends with
		// EndBackMove instead of EndMove.
		if (!backMove && !LevelController.main.superhand) {
			neighborSquare = switchElement.square;
			switchElement.square = this.square;
			this.square = neighborSquare;
			switchElement.square.element = switchElement;
			square.element = this;
			Move (square.transform.localPosition, 1, 0, "EndBackMove");
			switchElement.Move (switchElement.square.transform.localPosition, 1, 0, "EndMove");
		}  else {
			LevelController.main.StartMatch (!LevelController.main.superhand);
		}
		yield return new WaitForFixedUpdate ();
	}

	/// <summary>
	/// Tests run in priority order, and the first hit wins: BigT, Bomb, Package, the two stripes,
	/// LittleT, then Three. For example, left and right lists of 2 give Bomb, unless weightVertical
	/// is also at least 2, which gives BigT. Each LittleT leg check recomputes the weight of the
	/// nearer piece in that leg and accepts a weight of 3. Otherwise that piece's elementWeight is
	/// replaced by a fresh one, so the recomputed data is dropped.
	/// </summary>
	public MatchShape BestMatch(){
		if ((elementWeight.left.Count >= 2 && elementWeight.right.Count >= 2 && elementWeight.weightVertical >= 2)
			|| (elementWeight.top.Count >= 2 && elementWeight.down.Count >= 2 && elementWeight.weightHorizontal >= 2)) {//BigT
			return MatchShape.BigT;
		} else if ((elementWeight.left.Count >= 2 && elementWeight.right.Count >= 2) 
			||(elementWeight.top.Count >= 2 && elementWeight.down.Count >= 2)) {//Bomb
			return MatchShape.Bomb;
		} else if (elementWeight.weightHorizontal >= 2 && elementWeight.weightVertical >= 2) {//Package
			return MatchShape.Package;
		} else if (elementWeight.weightHorizontal == 3) {//VerticalStripped
			return MatchShape.VerticalStripped;
		} else if (elementWeight.weightVertical == 3) { //HorizontalStripped
			return MatchShape.HorizontalStripped;
		} else if (elementWeight.left.Count == 2) {//LittleT
			elementWeight.left [0].square.AddElementWeight ();
			if (elementWeight.left [0].elementWeight.weight == 3) {
				return MatchShape.LittleT;
			} else {
				elementWeight.left [0].elementWeight = new ElementWeight (); 
			}
		} if (elementWeight.right.Count == 2) {//LittleT
			elementWeight.right [0].square.AddElementWeight ();
			if (elementWeight.right [0].elementWeight.weight == 3) {
				return MatchShape.LittleT;
			} else {
				elementWeight.right [0].elementWeight = new ElementWeight (); 
			}
		}if (elementWeight.top.Count == 2) {//LittleT
			elementWeight.top [0].square.AddElementWeight ();
			if (elementWeight.top [0].elementWeight.weight == 3) {
				return MatchShape.LittleT;
			} else {
				elementWeight.top [0].elementWeight = new ElementWeight (); 
			}
		} if (elementWeight.down.Count == 2) {//LittleT
			elementWeight.down [0].square.AddElementWeight ();
			if (elementWeight.down [0].elementWeight.weight == 3) {
				return MatchShape.LittleT;
			} else {
				elementWeight.down [0].elementWeight = new ElementWeight (); 
			}
		}if (elementWeight.right.Count == 1 && elementWeight.left.Count == 1 && elementWeight.weight == 3) {
			return MatchShape.LittleT;
		} else if (elementWeight.top.Count == 1 && elementWeight.down.Count == 1 && elementWeight.weight == 3) {
			return MatchShape.LittleT;
		} else if (elementWeight.weightHorizontal == 2 || elementWeight.weightVertical == 2) {//Three
			return MatchShape.Three;
		} else {
			return MatchShape.None;
		}
	}

	/// <summary>
	/// Fills list with this piece plus the pieces its nextMatchShape covers. It plays sound 1 for
	/// specials or 0 for a plain Three, then destroys every listed square. Bomb and BigT take each
	/// direction list of length 2 or more.
	/// </summary>
	public void MatchElementDestr(){
		list = new List<Element> (); 
		list.Add (this);
		if (nextMatchShape == MatchShape.BigT || nextMatchShape == MatchShape.Bomb){
			if(elementWeight.left.Count >= 2){
				foreach (Element e in elementWeight.left) {
					list.Add (e);
				}
			}
			if(elementWeight.right.Count >= 2){
				foreach (Element e in elementWeight.right) {
					list.Add (e);
				}
			}
			if(elementWeight.top.Count >= 2){
				foreach (Element e in elementWeight.top) {
					list.Add (e);
				}
			}
			if(elementWeight.down.Count >= 2){
				foreach (Element e in elementWeight.down) {
					list.Add (e);
				}
			}
		}
		if (nextMatchShape == MatchShape.Package) {
			// Package keeps only line members within two cells. At column 4, pieces in columns 2
			// to 6 are added and one at column 7 is not.
			foreach (Element e in elementWeight.getHorizontal) {
				if (Mathf.Abs (e.square.column - square.column) <= 2) {
					list.Add (e);
				}
			}
			foreach (Element e in elementWeight.getVertical) {
				if (Mathf.Abs (e.square.row - square.row) <= 2) {
					list.Add (e);
				}
			}
		}
		if (nextMatchShape == MatchShape.VerticalStripped) {
			foreach (Element e in elementWeight.getHorizontal) {
				list.Add (e);
			}
		}
		if (nextMatchShape == MatchShape.HorizontalStripped) {
			foreach (Element e in elementWeight.getVertical) {
				list.Add (e);
			}
		}
		if (nextMatchShape == MatchShape.LittleT) {
			// For LittleT with a leg of two, the nearer leg piece's weight is recomputed to find
			// its perpendicular partner (top before down, or left before right), then reset. The
			// near piece, its partner and the far leg piece are added.
			if(elementWeight.left.Count == 2){
				list.Add (elementWeight.left[0]);
				elementWeight.left [0].square.AddElementWeight ();
				if (elementWeight.left[0].elementWeight.top.Count != 0) {
					list.Add (elementWeight.left[0].elementWeight.top[0]);
				} else {
					list.Add (elementWeight.left[0].elementWeight.down[0]);
				}
				elementWeight.left [0].elementWeight = new ElementWeight (); 
				list.Add (elementWeight.left[1]);
			}
			if(elementWeight.right.Count == 2){
				list.Add (elementWeight.right[0]);
				elementWeight.right [0].square.AddElementWeight ();
				if (elementWeight.right[0].elementWeight.top.Count != 0) {
					list.Add (elementWeight.right[0].elementWeight.top[0]);
				} else {
					list.Add (elementWeight.right[0].elementWeight.down[0]);
				}
				elementWeight.right [0].elementWeight = new ElementWeight (); 
				list.Add (elementWeight.right[1]);
			}
			if (elementWeight.top.Count == 2) {
				list.Add (elementWeight.top[0]);
				elementWeight.top [0].square.AddElementWeight ();
				if (elementWeight.top[0].elementWeight.left.Count != 0) {
					list.Add (elementWeight.top[0].elementWeight.left[0]);
				} else {
					list.Add (elementWeight.top[0].elementWeight.right[0]);
				}
				elementWeight.top [0].elementWeight = new ElementWeight (); 
				list.Add (elementWeight.top[1]);
			}
			if (elementWeight.down.Count == 2) {
				list.Add (elementWeight.down[0]);
				elementWeight.down [0].square.AddElementWeight ();
				if (elementWeight.down[0].elementWeight.left.Count != 0) {
					list.Add (elementWeight.down[0].elementWeight.left[0]);
				} else {
					list.Add (elementWeight.down[0].elementWeight.right[0]);
				}
				elementWeight.down [0].elementWeight = new ElementWeight (); 
				list.Add (elementWeight.down[1]);
			} 
			// A centered LittleT adds all four direction lists.
			if (elementWeight.right.Count == 1 && elementWeight.left.Count == 1 ||
				elementWeight.top.Count == 1 && elementWeight.down.Count == 1) {
				foreach (Element e in elementWeight.left) {
					list.Add (e);
				}
				foreach (Element e in elementWeight.right) {
					list.Add (e);
				}
				foreach (Element e in elementWeight.top) {
					list.Add (e);
				}
				foreach (Element e in elementWeight.down) {
					list.Add (e);
				}
			}
		}
		if (nextMatchShape == MatchShape.Three) {
			SoundController.main.Init (0);
			if(elementWeight.weightHorizontal == 2){
				foreach (Element e in elementWeight.getHorizontal) {
					list.Add (e);
				}
			}
			if(elementWeight.weightVertical == 2){
				foreach (Element e in elementWeight.getVertical) {
					list.Add (e);
				}
			}
		} else {
			SoundController.main.Init (1);
		}
		// Syrup obstacles are gathered across all listed pieces, passing the list collected so
		// far, and handed to LevelController after the loop.
		List<Square> prepareList = new List<Square> ();
		foreach (Element e in list) {
			if (e.square.obstacleTop.obstacleType == ObstacleType.Syrup) {
				prepareList.AddRange (e.square.PrepareMatchObstacle (prepareList));
			} 
			e.square.Destr (false, true);
			// Every effect uses this piece's color, not the color of the piece it lands on.
			LevelController.main.fxController.Spawn(0,e.square.column,e.square.row,Help.getScoreColor(elementColor));
		}
		LevelController.main.obstacleForDestr.AddRange (prepareList);
	}

	/// <summary>
	/// The old square is cleared before this.square moves to _square, so only the new square refers
	/// to the element.
	/// </summary>
	public void CheckNeedToFall(Square _square){
		_square.element = this;
		this.square.element = null;
		this.square = _square;
	}

	/// <summary>
	/// A nonzero t hands the fall to square.CheckFalling; 0 tweens to the square's position with
	/// zero duration.
	/// </summary>
	public void StartFalling(int t){
		if (t != 0) {
			square.CheckFalling (t);
		} else {
			this.Move (square.transform.localPosition, t, 0, "EndMove");
		}
	}


	//Простая анимация

	public void Move(Vector3 to, int time, int delay = 0, string func = "EndMove", bool vision = false){
		// time and delay count steps of 0.15 s, so time 2 takes 0.3 s. The piece first snaps to
		// its parent's origin at z 100 with sprite depth 10, or at z 0 with depth 100 when vision
		// is true. func names the method iTween calls on poolObject's object when the tween ends.
		if (vision) {
			this.transform.localPosition = Vector3.zero;
			spr.depth = 100;
		} else {
			this.transform.localPosition = new Vector3 (0, 0, 100);
			spr.depth = 10;
		}
		elementEvent = ElementEvent.OnMovement;
		iTween.MoveTo (poolObject.gameObject, iTween.Hash ("position", to, "islocal", true,
			"time", 0.15f*time, "delay", 0.15f*delay, "easetype", iTween.EaseType.easeInOutSine, "oncomplete",func));
	}

	public void Scale(Vector3 to, float time){
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", to, "islocal", true,
			"time", time, "easetype", iTween.EaseType.easeInOutSine));
	}

	/// <summary>
	/// Queues this piece in elementsForDestr, then starts Destroying. With task true, goals are
	/// credited by listedColor, Red to Purple as 1 to 6. A piece whose sprite is BigT, or whose
	/// listedColor is none of the six, credits nothing. A special-shaped piece also queues a
	/// DestrEvent with its shape.
	/// </summary>
	public void Destr(bool task = true){
		if (elementColor == ElementColor.BlackGrille) {
			SoundController.main.Init (9);
			LevelController.main.fxController.Spawn(11,square.column,square.row,Help.getScoreColor(elementColor));
		}
		LevelController.main.elementsForDestr.Add (this);
		if (spr.spriteName != "BigT" && task) {
			switch(listedColor){
			case ElementColor.Red:
				LevelController.main.TaskMinusAnim (1,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (1, 0);
				break;
			case ElementColor.Orange:
				LevelController.main.TaskMinusAnim (2,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (2, 0);
				break;
			case ElementColor.Yellow:
				LevelController.main.TaskMinusAnim (3,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (3, 0);
				break;
			case ElementColor.Green:
				LevelController.main.TaskMinusAnim (4,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (4, 0);
				break;
			case ElementColor.Blue:
				LevelController.main.TaskMinusAnim (5,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (5, 0);
				break;
			case ElementColor.Purple:
				LevelController.main.TaskMinusAnim (6,this.gameObject.transform.parent.position, spr.spriteName);
				LevelController.main.TasksMinus (6, 0);
				break;
			}
		}
		if (matchShape != MatchShape.None) {
			DestrEvent de = new DestrEvent ();
			de.main = this;
			de.firstMatch = matchShape;
			LevelController.main.destrEvents.Add (de);
		}
			StartCoroutine (Destroying());
	}

	/// <summary>
	/// Returns true only when this piece itself takes the new shape. A combo piece, unless next is
	/// Three, flags the first listed piece that is not a Package and has no combo, passes the shape
	/// to it and returns false. A plain piece upgrades for any shape but None and Three.
	/// </summary>
	public bool CheckForNextMatch(MatchShape next){
		if (next == MatchShape.None) {
			return false;
		}
		if (comboType != ComboType.None) {
			Debug.Log (list.Count);
			foreach (Element e in list) {
				if (e.matchShape != MatchShape.Package && e.comboType == ComboType.None && next != MatchShape.Three) {
					e.nextbool = true;
					e.CheckForNextMatch (next);
					this.nextMatchShape = MatchShape.None;
					return false;
				}
			}
		} else if (next != MatchShape.None && next != MatchShape.Three) {
			Scale (new Vector3 (1, 1, 1), 0.17f);
			this.matchShape = next;
			this.nextMatchShape = MatchShape.None;
			this.Init (false);
			return true;
		}
		this.nextMatchShape = MatchShape.None;
		return false;
	}

	/// <summary>
	/// Over 0.85 s (0.17 + 0.17 + 0.51) the piece shrinks, shows its score and learns its fate.
	/// Package pieces and pieces with hp left are redrawn and shrink to 0.7; others shrink to 0.1.
	/// </summary>
	IEnumerator Destroying(){
		this.nextbool = false;
		int score = Help.getNextMatchScore (nextMatchShape) + Help.getMatchScore (matchShape);
		int multiplier = Help.getMultiplier (matchShape, comboType);
		if (matchShape == MatchShape.Package || hp != 0) {
			this.Init (false);
			Scale (new Vector3 (0.7f, 0.7f, 0.1f), 0.51f);
		} else {
			Scale (new Vector3 (0.1f, 0.1f, 0.1f), 0.51f);
		}
		yield return new WaitForSeconds (0.17f);

		// For example, scoreforcombo 200, blastHit 2 and obstacleScore 0 give multiplier 3 and a
		// label of score + 200 + 2 * 25 * 3, which is score + 350.
		if (multiplier == 0) {
			if (scoreforcombo == 1) {
				multiplier = 1;
			} else if (scoreforcombo == 200) {
				score += scoreforcombo;
				multiplier = 3;
			} else if (scoreforcombo == 400) {
				score += scoreforcombo;
				multiplier = 4;
			} else if(scoreforcombo != 0) {
				score += scoreforcombo;
				multiplier = 1;
			}
		}
		if (elementColor == ElementColor.BlackGrille) {
			obstacleScore = 70;
		}
		scoreLabel.Init (score + blastHit * 25 * multiplier + obstacleScore, Help.getScoreColor (elementColor));
		// nextbool is reset only when the coroutine starts, so a flag set meanwhile by another
		// piece's CheckForNextMatch skips this upgrade attempt.
		if (!nextbool) {
			nextbool = CheckForNextMatch (nextMatchShape);
		} 

		yield return new WaitForSeconds (0.17f);
		// A combo piece with hp left survives as well.
		if (comboType != ComboType.None && hp != 0) {
			nextbool = true;
		}
		yield return new WaitForSeconds (0.51f);

		// A surviving piece stays on its square in the OnSpawn state. Otherwise the square is
		// cleared and the object goes back to the pool.
		if (nextbool) {
			elementEvent = ElementEvent.OnSpawn;
		} else {
			square.element = null;
			PoolObjects.main.RemovePoolObject (poolObject);
		}
	}
}
