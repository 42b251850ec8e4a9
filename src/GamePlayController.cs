using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Owns the home, level and play panels and runs the drag-and-swap puzzle; static obj and rateSplit
/// are shared with Pieces, LevelScr and SplitImage.
/// </summary>
public class GamePlayController : MonoBehaviour
{
	private int countLevels;
	public GameObject          levels;			//level panel
	public GameObject          buttons;			//home buttons
	public Transform           levelsTransform;	//level parent
	public GameObject          levelPrefab;  	//prefab level
	private string             stringPath;		//folder sprites
	public GameObject          homeScene;		//home panel
	public GameObject          gameScene;		//game panel
	public GameObject          allLevels;		//parent puzzle
	public GameObject          bg = null;		//background
    public GameObject         _image;			//prefab image
	public static int          currentLevel;    //current level number
	public static int          rateSplit;       //rated of splition image

	public SplitImage          splitImage;		//splitImage class
	[HideInInspector]
	public bool                Playing = false;	//if playing
	public static GameObject   obj;				//dragged piece
	public AdmobControl        admobControl;	//ads controller
	public GDPRConsent         gdprConsent;		//GDPR consent panel
	public GameObject          panel;			//preview background panel
	private bool               result;			//if won
	private GameObject         subObj;			//piece to swap with
	public List<GameObject>    allPieces = new List<GameObject>();	//list all pieces
    private List<GameObject>   levelGameObjet = new List<GameObject>();//list all gameObject levels
    [HideInInspector]
    public bool allowTouch = true;	          //if true you can touch
	
	void Awake(){
		stringPath = "Sprites/";	//assign folder resource path
		// Completion percent divides by this, so it must match the number of numbered textures
		// under Resources/Sprites.
		countLevels = 100;//max number of levels = 100
	}

    void OnFingerDown (Vector3 fingerPosition){//touch to screen
		ContactFilter2D filter = new ContactFilter2D ();//filter collider
		// 32 is the bit mask for layer 5, so only colliders on that layer are hit; a fixed piece
		// moved to layer 2 drops out of later hits and overlaps.
		filter.layerMask = 32;// only pieces layerMask
		// Uses the mouse position rather than fingerPosition, so on touch devices the hit test
		// relies on Unity mirroring the touch into Input.mousePosition.
		Vector2 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);//touch position on screen
		RaycastHit2D[] hit = new RaycastHit2D[1];//create array result
		// A zero-direction ray only tests the point itself; with a one-slot array only the first
		// collider found is reported.
		Physics2D.Raycast(wp, Vector2.zero, filter,hit);//shoot raycast
		if (hit [0].collider != null) {//if there is hit
			hit[0].transform.gameObject.GetComponent<Pieces> ()._Touch ();//call script, and call function _Touch
		}
	}

	void OnFinger (Vector3 fingerPosition)	{//when touch on screen and move
		Vector3 pos=Camera.main.ScreenToWorldPoint (fingerPosition);//touch position on screen

		if(obj!=null){
			obj.transform.position = new Vector3(pos.x,pos.y,0);//assign object to new position
		}
	}

	void OnFingerUp(){//touch up
		if (obj != null) {
			// subObj is set only by FindRightPiece, so a hint drop goes straight to its target
			// slot instead of the nearest overlapping piece.
			if (subObj == null) {
				MovePieces ();
			} else {
				Move2Pieces (subObj, true);//swap object
			}
		}
	}
	
	void TouchInput(){//for mobile
		// Only the first touch with a Began, Moved or Ended phase is handled each frame, and the
		// mouse branch below is skipped when one is found.
		for (int i = 0; i < Input.touchCount; ++i) {
			if (Input.GetTouch(i).phase == TouchPhase.Began) {
				OnFingerDown (Input.GetTouch (i).position);
				return;
			}
			if (Input.GetTouch(i).phase == TouchPhase.Moved)	{
				OnFinger (Input.GetTouch (i).position);
				return;
			}
			if (Input.GetTouch(i).phase == TouchPhase.Ended) {
				OnFingerUp ();
				return;
			}
		}
		
		if (Input.GetMouseButtonDown(0)) {
			OnFingerDown (Input.mousePosition);
		} else if (Input.GetMouseButton(0)) {
			OnFinger (Input.mousePosition);
		} else if (Input.GetMouseButtonUp (0)) {
			OnFingerUp ();
		}
	}
	// Use this for initialization
	void Start () {
       
        GDPRConsent.typeofads = PlayerPrefs.GetInt("typeofads", 0);//get typeofads

        //show GDPR consent the first time
        int _showGdpr = PlayerPrefs.GetInt("showGdpr");
        if (_showGdpr == 0)
        {
            gdprConsent.gameObject.SetActive(true);
            PlayerPrefs.SetInt("showGdpr", 1);
            PlayerPrefs.Save();
        }
        
        // Buttons start 555 units to the left and the scroll bar 85 units low, then both slide in
        // over 0.65 s; ShowLevels and the Escape branch use the same two end positions.
        buttons.GetComponent<RectTransform>().anchoredPosition = new Vector2(-555, 193.77f);
        scrolls.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,- 85);
        buttons.SetActive(true);
        scrolls.SetActive(true);
        LeanTween.move(buttons.GetComponent<RectTransform>(), new Vector3(0, 193.77f,0), 0.65f);
        LeanTween.move(scrolls.GetComponent<RectTransform>(), new Vector3(0, -2, 0), 0.65f);

        admobControl.RequestBanner();
        admobControl.RequestInterstitial(); 

    }
	// Update is called once per frame
	void Update () {
        if (Playing)
        {
            TouchInput();
        }

		// The tween check stops a second Escape from starting while the level scroll is still
		// scaling.
		if( Input.GetKeyDown (KeyCode.Escape) && levels.activeSelf && !LeanTween.isTweening(levelScroll) ){//if escape
            levelScroll.GetComponent<ScrollRect>().content.gameObject.SetActive(false);
            completion.transform.parent.gameObject.SetActive(false);
            LeanTween.scaleY(levelScroll, 0, 0.65f).setOnComplete(()=>{
                levels.SetActive(false);
            });

            buttons.SetActive(true);
            scrolls.SetActive(true);
            LeanTween.move(buttons.GetComponent<RectTransform>(), new Vector3(0, 193.77f, 0), 0.65f) ;
            LeanTween.move(scrolls.GetComponent<RectTransform>(), new Vector3(0, -2, 0), 0.65f);
        }
	}


    /// <summary>
    /// Won when every slot i holds the piece named i+1; tile names are the 1-based row-major order
    /// from SplitImage.
    /// </summary>
    public bool CheckWin(){//check win
        for (int i = 0; i < allPieces.Count; i++)
        {
            if (allPieces[i].name != (i + 1).ToString())
            {
                return false;
            }
        }
        return true;
    }
	void MovePieces(){//check colliders to move piece
        ContactFilter2D filter = new ContactFilter2D();//filter to check
        filter.layerMask = 32;//filter to all pieces layerMask
        // At most three overlapping colliders are collected; any more are ignored.
        Collider2D[] target = new Collider2D[3];
        obj.GetComponent<BoxCollider2D>().OverlapCollider(filter, target);//check all colliders by collider target
        List<Collider2D> collider =new List<Collider2D>();
        foreach (Collider2D c in target)
        {
            if (c != null)
                collider.Add(c);
        }
        
        if (collider.Count>0)
        {
            if (collider.Count == 1)
            {
                
                // A piece that is still tweening cannot be swapped, so the dragged piece goes back
                // to its stored slot instead.
                if (!LeanTween.isTweening(collider[0].gameObject))//if no one tween it
                {
                    Move2Pieces(collider[0].gameObject);
                }
                else
                {
                    LeanTween.move(obj, obj.GetComponent<Pieces>().GetCurrentPos(), 0.05f).setOnComplete(()=>{
                        obj.transform.SetParent(allLevels.transform);
                        obj = null;
                        allowTouch = true;
                    });
                }
            }
            else
            {
                // With two or three overlaps, the piece whose centre is closest to the dragged one
                // is taken.
                collider = collider.OrderBy(b=> 
                Vector2.Distance(b.transform.position,obj.transform.position)
                ).ToList();

                if (!LeanTween.isTweening(collider[0].gameObject))//if no one tween it
                {
                    Move2Pieces(collider[0].gameObject);
                }
                else
                {
                    LeanTween.move(obj, obj.GetComponent<Pieces>().GetCurrentPos(), 0.05f).setOnComplete(()=>{
                        obj.transform.SetParent(allLevels.transform);
                        obj = null;
                        allowTouch = true;
                    });
                }
            }
        }
        else
        {
            LeanTween.move(obj, obj.GetComponent<Pieces>().GetCurrentPos(), 0.05f).setOnComplete(()=>{
                obj.transform.SetParent(allLevels.transform);
                obj = null;
                allowTouch = true;
            });
        }
    }

    
    /// <summary>
    /// Tweens both pieces into each other's slot in 0.05 s; _fixed marks the dragged piece as a
    /// placed hint by showing its first child.
    /// </summary>
    void Move2Pieces(GameObject obj2, bool _fixed = false){//move two pieces to replace position
        Vector3 newPosObj = obj2.GetComponent<Pieces>().GetCurrentPos();
        Vector3 newPosCol = obj.GetComponent<Pieces>().GetCurrentPos();
        // Copies taken before the static obj is cleared in the tween callback, since the delayed
        // call below needs both pieces.
        GameObject _obj = obj;
        GameObject _obj2 = obj2;
        LeanTween.move(obj, newPosObj, 0.05f).setOnComplete(()=>{
            obj.GetComponent<Pieces>().SetCurrentPos (newPosObj);
            obj.transform.SetParent(allLevels.transform);
            if (_fixed)//if true,then it is fixed and it cant be move
            {
                obj.transform.GetChild(0).gameObject.SetActive(true);
            }
            obj = null;
            allowTouch = true;
            });
        // Lifted to the parent of allLevels while moving, as the dragged piece is, and put back
        // under allLevels when its tween ends.
        obj2.transform.SetParent(allLevels.transform.parent);
            LeanTween.move(obj2, newPosCol, 0.05f).setOnComplete(()=>{
                   obj2.GetComponent<Pieces>().SetCurrentPos (newPosCol);
                     obj2.transform.SetParent(allLevels.transform);
                    subObj = null;
                    obj2 = null;

                        });
        
            // Runs after the 0.05 s tweens, so the list swap and the win check see both pieces in
            // their new slots.
            LeanTween.delayedCall(0.05f, ()=>{
            int _current = allPieces.IndexOf(_obj); //index of object
            int _replace = allPieces.IndexOf(_obj2);//index of object replace
            allPieces[_current] = _obj2;//swap 2 piece in array
            allPieces[_replace] = _obj;    
            result = CheckWin ();
            if(result){//if win
                Playing = false;
                // Progress key is "<level>_<rateSplit>", e.g. "7_4" for level 7 on a 4x4 grid, so
                // each grid size keeps its own wins.
                if (PlayerPrefs.GetInt(currentLevel.ToString() + "_" + rateSplit) == 0)//check if win the first time
                {
                    completionNumber++;
                    PlayerPrefs.SetInt(currentLevel.ToString() + "_" + rateSplit, 1);//set win for this level
                    PlayerPrefs.Save();
                }
                // levelGameObjet is 0-based while levels are 1-based, hence currentLevel-1; it must be
                // read before currentLevel is advanced.
                levelGameObjet[currentLevel-1].GetComponent<LevelScr>().SetState(1);
                // After the last level the next one is level 1 again, as there are only countLevels
                // numbered textures.
                currentLevel = currentLevel % countLevels + 1;
                // Loads the next level's picture for the preview.
                imagez.texture = Resources.Load<Texture2D>(stringPath + currentLevel.ToString());//change image if win
                    panel.SetActive(true);
                    foreach(GameObject g in fixedPieces ){
                    g.transform.GetChild(0).gameObject.SetActive(false);
                    }
                Win.SetActive(true);//win panel
            }
            });
    }

	/// <summary>
	/// Resets the count so _ShowLevels rereads every level's saved state for the chosen grid size.
	/// </summary>
	public void ShowLevels(int _rateSplit){	//show level panel

        completionNumber = 0;
        loadCompletions = false;
        rateSplit = _rateSplit;
        StartCoroutine(_ShowLevels());

		LeanTween.move(buttons.GetComponent<RectTransform>(), new Vector3(-555, 193.77f, 0), 0.65f).setOnComplete(()=>{
			buttons.SetActive(false);
		});

		LeanTween.move(scrolls.GetComponent<RectTransform>(), new Vector3(0, -85, 0), 0.65f).setOnComplete(()=>{
			scrolls.SetActive(false);
		});
		
		levels.SetActive (true);
		LeanTween.scaleY (levelScroll, 1, 0.65f).setOnComplete (()=>{
			levelScroll.GetComponent<ScrollRect> ().content.gameObject.SetActive (true);
			completion.transform.parent.gameObject.SetActive (true);
		});
	}
        
	public void RateButton(){//click rated button
		Application.OpenURL ("https://play.google.com/store/apps/details?id=" + Application.identifier);
	}

	public void MoreButton(){//click more button
		Application.OpenURL ("https://play.google.com/store/apps/dev?id=0000000000000000000");//please change for your link
	}
	
    public GameObject levelScroll;
	private bool loadLevel;//to load var once time
    private int showLevelsRun;//number of the newest _ShowLevels run
    private bool loadCompletions;
    private GameObject go;//levels
    public Text completion;//completion
    private int completionNumber;
    public RectTransform viewPanel;//preview panel
    public RawImage resultIg;//result image
    private bool showViewing = false;//show preview panel
    public GameObject scrolls;//more and rate button
    public GameObject rates;//rate star panel 
    [HideInInspector]
    public List<GameObject> fixedPieces = new List<GameObject>();//list fixed pieces
    public GameObject nextz;//next button
    public RawImage imagez;// sprite
    public GameObject Win;//you won panel

	public void HomeButton(){//home button
		admobControl.HideBanner ();//remove ads banner
        admobControl.InadsClean();//remove ads interstitial
        admobControl.RequestInterstitial();//request new ads interstitial
        homeScene.SetActive (true);
        gameScene.SetActive (false);
        bg.SetActive (true);
        viewPanel.anchoredPosition = new Vector2(0, 183f);//reset preview panel
		StartCoroutine (_ShowLevels ());
        levels.SetActive(true);
        LeanTween.scaleY(levelScroll, 1, 0.65f).setOnComplete(()=>{
            // Integer percent, rounded down: 37 of 100 levels gives "37%".
            completion.text = "Completion: " + ((completionNumber * 100) / countLevels).ToString() + "%";
            completion.transform.parent.gameObject.SetActive(true);
            levelScroll.GetComponent<ScrollRect>().content.gameObject.SetActive(true);
        });
        foreach ( GameObject p in allPieces) {
			Destroy (p);
		}
		allPieces.Clear();//clear objects in game

        showViewing = false;
        Playing = false;
    }

    /// <summary>
    /// Builds the 100 level buttons once, one per frame; later calls reuse them from levelGameObjet
    /// and only refresh their saved state.
    /// A newer run stops an older one that is still going.
    /// </summary>
    private IEnumerator _ShowLevels(){//create level button
        int _run = ++showLevelsRun;
        if (!loadCompletions) {
            completionNumber = 0;//count again from the first level
        }

		for (int i = 0;i<countLevels;i++){//countLevels is number of levels,100 levels
			if (!loadLevel && i == levelGameObjet.Count) {//not built yet
				go = Instantiate (levelPrefab, levelsTransform);//instantiate level
				Texture2D _sprites = Resources.Load<Texture2D> (stringPath + (i + 1).ToString ());//get sprite
				go.transform.GetChild (0).GetComponent<RawImage> ().texture = _sprites;//set sprite
				go.name = "Level" + (i + 1).ToString ();//set name
				go.GetComponent<LevelScr> ().gamePlayController = this;//get script
                levelGameObjet.Add(go);//add this gameobject to the list all levels
                go.GetComponent<LevelScr> ().levelNumber = i + 1;//set number for level
			} else {
                go = levelGameObjet[i];//if we not change the scene ,we dont need to re create levels, load from list all levels
            }
			int stateLevel = 0; //stateness
            // After the first run, states come from the LevelScr buttons, which Move2Pieces keeps
            // current, so completionNumber is not counted twice.
            if (!loadCompletions) {
				stateLevel = PlayerPrefs.GetInt ((i + 1).ToString () + "_" + rateSplit, 0);//check stats of levels setting, 1 win, 0 not win
                go.GetComponent<LevelScr>().SetState(stateLevel);
            } else {
				stateLevel = go.GetComponent<LevelScr> ().GetState ();
			}

			if (stateLevel == 1) {//for win
				if (!loadCompletions) {
					completionNumber++;
				}
				go.GetComponent<LevelScr>().check.SetActive (true);
			} else {
				go.GetComponent<LevelScr>().check.SetActive (false);
			}
			yield return null;	
            if (_run != showLevelsRun) {
                yield break;
            }
		}

        if (!loadCompletions) {
            completion.text = "Completion: " + ((completionNumber * 100) / countLevels).ToString() + "%";
        }
        loadCompletions = true;
        loadLevel = true;
        yield return null;
    }
    
    public void StartPlay() {//start play, click on level
        result = false;
        rates.SetActive(false);
        fixedPieces.Clear();
        panel.SetActive(false);
        Win.SetActive(false);
        levelScroll.GetComponent<ScrollRect>().content.gameObject.SetActive(false);
        completion.transform.parent.gameObject.SetActive(false);
        LeanTween.scaleY(levelScroll, 0, 0.65f).setOnComplete(()=>{

        levels.SetActive(false);

		// Integer division before the float cast: with rateSplit 4, 280/4 = 70 and 420/4 = 105, so
		// an uneven split leaves a thin strip.
		float _sizeX = 420 / rateSplit;//420 is width of panel split piece
		float _sizeY = 280 / rateSplit; //280 is height of panel split piece
		Texture2D _t = Resources.Load<Texture2D>(stringPath+currentLevel);//set texture 
        resultIg.texture = _t;//set result image

        List<Texture2D> _images = splitImage.Split(_t);//split the sprites
		        
		int _numberImages =  _images.Count;
		int _count = 0;//index of placed piece
		for (int i = 0; i < _numberImages; i++) {
			// Picking a random remaining tile and removing it shuffles the tiles; _go.name keeps
			// the tile's home number for CheckWin.
			int _number = Random.Range(0, _images.Count);
			GameObject _go = Instantiate (_image, allLevels.transform);
			RectTransform _rct = _go.GetComponent <RectTransform>();
			_rct.sizeDelta = new Vector2 (_sizeX,_sizeY);
			_go.GetComponent<RawImage>().texture = _images [_number];
			// Slots fill row by row from firstPos upwards; pieces are placed by corner, then
			// shifted half a tile so the centre pivot sits in the middle of the slot.
			_rct.anchoredPosition = new Vector2 (firstPos.x + _sizeX * (_count % rateSplit), firstPos.y + _sizeY * (_count / rateSplit));
			_rct.pivot = Vector2.one * 0.5f;            
			_rct.anchoredPosition = new Vector2 (_rct.anchoredPosition.x + _rct.sizeDelta.x * 0.5f,_rct.anchoredPosition.y + _rct.sizeDelta.y * 0.5f);
			// The collider is two thirds of the tile so a dropped piece overlaps mostly the slot
			// it lands on.
			_go.GetComponent<BoxCollider2D> ().size = new Vector2 (_sizeX*2/3, _sizeY*2/3);
			_go.GetComponent<Pieces>().SetCurrentPos(_go.transform.position);
			_go.GetComponent<Pieces>().gamePlayController = this;
			_count++;
			_go.name = _images [_number].name;
			_images.RemoveAt (_number);
			allPieces.Add (_go);
		}
		gameScene.SetActive (true);  //scene of game
		homeScene.SetActive (false); //scene of home
		bg.SetActive (false);        //background
		Playing = true;
        });
    }

    
    public Vector2 firstPos = new Vector2(-210,-161);
    /// <summary>
    /// Same layout as StartPlay, but builds one piece per frame and leaves the panels as they are,
    /// since the game panel is already shown.
    /// </summary>
    IEnumerator NextLevel()
    {
        result = false;
        rates.SetActive(false);
        fixedPieces.Clear();
        float _sizeX = 420 / rateSplit;//420 is width of panel split piece
        float _sizeY = 280 / rateSplit; //280 is height of panel split piece

        Texture2D _t = Resources.Load<Texture2D>(stringPath + currentLevel);//set texture 
        resultIg.texture = _t;//set result image

        List<Texture2D> _images = splitImage.Split(_t);

        int _numberImages = _images.Count;
        int _count = 0;
        for (int i = 0; i < _numberImages; i++)
        {
            int _number = Random.Range(0, _images.Count);
            GameObject _go = Instantiate(_image, allLevels.transform);
            RectTransform _rct = _go.GetComponent<RectTransform>();
            _rct.sizeDelta = new Vector2(_sizeX, _sizeY);
            _go.GetComponent<RawImage>().texture = _images[_number];
            _rct.anchoredPosition = new Vector2(firstPos.x + _sizeX * (_count % rateSplit), firstPos.y + _sizeY * (_count / rateSplit));
            _rct.pivot = Vector2.one * 0.5f;
            _rct.anchoredPosition = new Vector2(_rct.anchoredPosition.x + _rct.sizeDelta.x * 0.5f, _rct.anchoredPosition.y + _rct.sizeDelta.y * 0.5f);
            _go.GetComponent<BoxCollider2D>().size = new Vector2(_sizeX * 2 / 3, _sizeY * 2 / 3);
            _go.GetComponent<Pieces>().SetCurrentPos(_go.transform.position);
            _go.GetComponent<Pieces>().gamePlayController = this;
            _count++;
            _go.name = _images[_number].name;
            _images.RemoveAt(_number);
            allPieces.Add(_go);
            yield return null;
        }
        Playing = true;	
		yield return null;
	}

    public void MoveViewingPanel() {//show viewing panel
        if (!showViewing)
        {
            GetDown();
        }
        else
        {
            GetUp();
        }
    }
	public void GetDown () {//move down viewing panel
         panel.SetActive(true);
         if (result){
                nextz.SetActive(true);
            }
            else
            {
                nextz.SetActive(false);
            }
            
		LeanTween.move(viewPanel, new Vector3(0, -176f, 0), 0.45f).setOnComplete (()=>{
			admobControl.ShowBanner ();
           
			if (result) {
				rates.SetActive (true);
			}
            showViewing = true;
        });
    }

    void GetUp() {//move up preview panel
        admobControl.HideBanner();
        rates.SetActive(false);
        LeanTween.move(viewPanel, new Vector3(0, 183f, 0), 0.45f).setOnComplete (()=>{
                panel.SetActive(false);
                showViewing = false;
            });
    }

	public void NextButton() {	//next level
        admobControl.InadsClean();//remove ads interstitial
        admobControl.RequestInterstitial();//request new ads interstitial
        panel.SetActive(false);
        Win.SetActive(false);
        foreach (GameObject p in allPieces)
        {
            Destroy(p);
        }
        allPieces.Clear();
        StartCoroutine(NextLevel());
        GetUp();
    }

    public void FindRightPiece(){//find the right piece when you click magnifier
        // Hints place pieces in order: the next hint is always piece fixedPieces.Count+1, which
        // belongs in slot fixedPieces.Count.
        int objNumber = fixedPieces.Count + 1;
        obj = allPieces.Find(b => b.name == objNumber.ToString());//find the right piece

        if (allPieces.IndexOf(obj) == objNumber-1)//check the right position
        {//if its fine
            obj.GetComponent<BoxCollider2D>().enabled = false;
            // Layer 2 is Unity's Ignore Raycast layer, so a hinted piece can no longer be picked
            // up or swapped with.
            obj.layer = 2;
            obj.GetComponent<RawImage>().raycastTarget = false;
            obj.transform.GetChild(0).gameObject.SetActive(true);
            fixedPieces.Add(obj);
            obj = null;
        }
        else
        {//if not,swap piece
            // obj stays set with subObj as its target, so the next touch-up swaps it straight into
            // the right slot.
            subObj = allPieces[objNumber - 1];
            obj.GetComponent<BoxCollider2D>().enabled = false;
            obj.layer = 2;
            obj.GetComponent<RawImage>().raycastTarget = false;
            fixedPieces.Add(obj);
        }
    }
}
