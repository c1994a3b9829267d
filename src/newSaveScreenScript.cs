/*
 * Runs the save and load menu. It finds save files in one folder and shows them a page at a time
 * with thumbnails. The player can select, save, load or delete a save, or reload the most recent
 * one. Open resolves the folder through RefreshPath, rebuilds the list with ReadFiles and redraws
 * with RefreshScreen. Most actions change the shared fields first and then call RefreshScreen,
 * which clamps the page and sets every button's visibility from those fields. Each save is a data
 * file, a properties file and a thumbnail that share one name, built from pathscript prefixes and
 * extensions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TMPro;
using UnityEngine.UI;
using ls;

public class newSaveScreenScript : MonoBehaviour
{
    /// <summary>
    /// Scroll distance per wheel notch. ClampCurrentTopLeft rounds the first visible index down to
    /// a multiple of it, so with 2 the top index is always 0, 2, 4 and so on.
    /// </summary>
    int scrollStep            = 2;
    /// <summary>
    /// Slots per page, used by the page counter, the scroll limits and the fast-scroll distance.
    /// With 6 saves the list is one page; with 13 it is three.
    /// </summary>
    int savePerPage           = 6;

    public int lastRandomCantSaveText;
    public TextMeshProUGUI TextMapName;
    public TextMeshProUGUI TextCantSave;
    /// <summary>
    /// Set by RefreshScreen while the player is sleeping; it hides the save button and shows
    /// TextCantSave.
    /// </summary>
    public bool    cantSave;
    public TMP_InputField TextScreenshotPath;

    public const int saveThumbnailWidth  = 320;
    public const int saveThumbnailHeight = 180;
    /// <summary>
    /// Shared placeholder for saves whose thumbnail sprite came back null. ReadFiles never destroys
    /// it, unlike the per-save sprites.
    /// </summary>
    public Sprite spriteNoImage;
    /// <summary>
    /// Shown after SaveAndRefresh; every RefreshScreen hides it again.
    /// </summary>
    public GameObject       GSaved;
    /// <summary>
    /// These slot arrays are indexed together, and slot i shows the save at CurrentTopLeft + i.
    /// </summary>
    public GameObject[]     ButtonGameObjects;
    public Image[]          ButtonImages;
    public Image[]          ButtonSelections;
    public TextMeshProUGUI[] ButtonNameTexts;

    /// <summary>
    /// The autosave has its own button outside the paged list.
    /// </summary>
    public GameObject       ButtonAutoSaveGameObject;
    public Image            ButtonAutoSaveImage;
    public Image            ButtonAutoSaveSelection;
    public TextMeshProUGUI  ButtonAutoSaveText;

    public GameObject ButtonSave;
    public GameObject ButtonSaveYesNo;
    public GameObject ButtonLoad;
    public GameObject ButtonLoadYesNo;
    public GameObject ButtonDelete;
    public GameObject ButtonDeleteYesNo;

    public GameObject ButtonLoadLast;
    public GameObject ButtonLoadLastYesNo;

    public GameObject ButtonUp;
    public GameObject ButtonDown;
    public GameObject ButtonUpFast;
    public GameObject ButtonDownFast;
    public GameObject ButtonUpJump;
    public GameObject ButtonDownJump;

    public TextMeshProUGUI TextPage;
    public TextMeshProUGUI TextCount;

    public GameObject    TextInfoObj;
    public TMP_InputField TextInfoName;
    public TMP_InputField TextInfoDate;
    public TMP_InputField TextInfoSeed;
    public TMP_InputField TextInfoDriven;
    public TMP_InputField TextInfoVersion;

    public Color ColorUnSelected;
    public Color ColorSelected;
    public Color ColorDefSaveName;
    public Color ColorLastSaveName;

    public GameObject  InputFieldSaveNameObj;
    public TMP_InputField    InputFieldSaveName;
    public TextMeshProUGUI   TextSaveNameInput;

    /// <summary>
    /// Save folder with a trailing slash, set by RefreshPath. ReadFiles cuts names on the
    /// assumption that every listed file starts with this exact string.
    /// </summary>
    private string path;
    private string currentDate;
    /// <summary>
    /// Index in LSaveReferences of the first visible slot.
    /// </summary>
    private int CurrentTopLeft;
    /// <summary>
    /// Absolute index of the selected save in LSaveReferences, meaningful only while selected is
    /// true and BautoSaveSelected is false.
    /// </summary>
    private int CurrentSelected;
    /// <summary>
    /// True when the selection is the autosave, which is not part of LSaveReferences.
    /// </summary>
    private bool BautoSaveSelected;
    private float scrollWheel;
    public bool    selected;
    private bool  hasAutoSave;
    /// <summary>
    /// Number of non-autosave saves, set by ReadFiles. Scroll limits, the clamp and the page count
    /// use it.
    /// </summary>
    public int    saveCount;
    private int   savePageCount;
    /// <summary>
    /// Copied in Open. In the main menu, loads skip confirmation and saving is hidden.
    /// </summary>
    private bool  inMainMenu;
    /// <summary>
    /// Set by SelectSlot so that OnRefreshSaveNameInput ignores, once, the name-field change
    /// SelectSlot causes itself, instead of cancelling the new selection.
    /// </summary>
    private bool inputNoChange;
    /// <summary>
    /// Null when no autosave file was found, in which case RefreshScreen hides the autosave button.
    /// </summary>
    public savereference AutoSaveReference;
    /// <summary>
    /// Text length of the name field at the end of the previous Update, used to detect edits.
    /// </summary>
    private int lastInputNameLength;

    

    /// <summary>
    /// One listed save: its name as cut from the data file name, its thumbnail or the placeholder,
    /// and whether it matches the recorded last-save name, which picks its text color.
    /// </summary>
    [System.Serializable]
    public class savereference
    {
        public string name;
        public Sprite sprite;
        public bool   lastSave;

        public savereference(string _name, Sprite _sprite, bool _lastSave)
        {
            this.name     = _name;
            this.sprite   = _sprite;
            this.lastSave = _lastSave;
        }
    }

    /// <summary>
    /// Saves other than the autosave, in the order Directory.GetFiles returned them. The sprites
    /// here belong to the list and are destroyed on the next ReadFiles.
    /// </summary>
    public List<savereference>  LSaveReferences  = new List<savereference>();

    public saveproperties           tempProperties;
    /// <summary>
    /// Text shown in the info panel for the current selection, filled by ReadSaveProperties.
    /// </summary>
    public savepropertiesdisplay    tempPropertiesDisplay;
    private string tempStringSaveData;
    /// <summary>
    /// Cleaned name from the most recent Save, used by SaveAndRefresh to find and select the new
    /// entry.
    /// </summary>
    private string savedName;
    private string tempStringThumb;
    private string tempStringProperties;
    private string tempStringData;
    private string tempStringName;
    public Sprite tempSprite;
    public string tempPath;

    void   Start()
    {
        this.lastRandomCantSaveText = -1;
    }
    
    /// <summary>
    /// Points path at the save subfolder and creates it if needed. If creation throws, saves fall
    /// back to the base folder so the menu can still list and write files.
    /// </summary>
    public void RefreshPath()
    {
        Debug.Log("newsavescreenscript Refresh Path()");
        this.path = pathscript.path() + "/" + pathscript.saveFolderName + "/";

        if (!Directory.Exists(this.path))
        {
            Debug.Log("CLOG Save Folder Doesn't Exist, Trying To Create");

            try
            {
                Directory.CreateDirectory(this.path);

                Debug.Log("CLOG Save Folder Created");

            } catch {
                this.path= pathscript.path() + "/";

                Debug.Log("CLOG Failed To Create Save Folder");
            }


        } else 
        {
            Debug.Log("CLOG Save Folder Exists");
        }

        Debug.Log("CLOG Save Path: " + path);
        
    }

    /// <summary>
    /// Shows the screen and rebuilds everything. RefreshPath has to run first because ReadFiles
    /// lists this.path.
    /// </summary>
    public void Open()
    {   
        this.RefreshPath();
        
        this.TextScreenshotPath.text = l.g(w.m3dscreenshot) + ":\n" + pathscript.path()+ "/Screenshots";
        

        this.gameObject.SetActive(true);

        this.selected = false;

        this.inMainMenu = DataFromMenuScript.s.mainmenu;

        // The default name is the current local time to the minute. Two saves in the same minute
        // therefore propose the same name, and the second one reaches the overwrite prompt in
        // PressedSave.
        this.currentDate = System.DateTime.Now.ToString("yy_MM_dd_HHmm");

        this.InputFieldSaveName.text = this.currentDate;

        this.BautoSaveSelected = false;

        this.ReadFiles();
        this.RefreshScreen();
    }

    void  Update()
    {
        // Wheel input scrolls one step on every frame in which it is nonzero.
        this.scrollWheel = Input.GetAxis("Mouse ScrollWheel");

        if ( this.scrollWheel > 0f )
        {
            this.Scroll( true );
        } else if ( this.scrollWheel < 0f )
        {
            this.Scroll( false );
        }

        // Cancel first drops a selection, and closes the screen only when nothing is selected.
        if (Input.GetButtonDown("Cancel"))
        {
            if (this.selected)
            {
                this.selected = false;
                this.InputFieldSaveName.text = "";
                this.RefreshScreen();
            } else 
            {
                this.PressedBack();
            }
        }

        // Runs on any change in text length and on every frame the field is focused, so typing
        // cancels a slot selection through OnRefreshSaveNameInput.
        if (this.InputFieldSaveName.text.Length != this.lastInputNameLength || this.InputFieldSaveName.isFocused)
        {
            this.OnRefreshSaveNameInput();
        }

        this.lastInputNameLength = this.InputFieldSaveName.text.Length;
    }

    /// <summary>
    /// Moves one scrollStep when allowed; RefreshScreen clamps again afterwards.
    /// </summary>
    public void  Scroll( bool up )
    {
        if ( up )
        {
            if ( this.CanScrollUp() )
            {
                this.CurrentTopLeft += -this.scrollStep;
            }
            
        } else if ( this.CanScrollDown() )
        {
            this.CurrentTopLeft += this.scrollStep;
        }

        this.RefreshScreen();
    }

    /// <summary>
    /// Down sets the top to saveCount and lets ClampCurrentTopLeft pull it back. With 13 saves that
    /// gives 13 - 5 = 8, already even, so the slots show saves 8 to 12 and the sixth slot is
    /// hidden.
    /// </summary>
    public void  ScrollJump( bool up )
    {
        if ( up )
        {
            this.CurrentTopLeft = 0;
        } else 
        {
            this.CurrentTopLeft = this.saveCount;
        }

        this.RefreshScreen();
    }

    /// <summary>
    /// Moves (6 / 2) * 2 = 6, a whole page, without checking limits; the clamp in RefreshScreen
    /// keeps the result in range.
    /// </summary>
    public void   ScrollFast( bool up )
    {
        if ( up )
        {
            this.CurrentTopLeft += -(savePerPage / this.scrollStep) * this.scrollStep;
        } else 
        {
            this.CurrentTopLeft +=  (this.savePerPage / this.scrollStep) * this.scrollStep;
        }

        this.RefreshScreen();
    }

    
    /// <summary>
    /// i is a slot offset on the current page, or any negative value for the autosave. The name
    /// field is filled from the chosen save and its properties file is read before the redraw.
    /// </summary>
    public void SelectSlot ( int i )
    {
        this.selected = true;

        if (i < 0)
        {
            this.BautoSaveSelected = true;
            this.InputFieldSaveName.text = this.AutoSaveReference.name;
        } else 
        {
            this.BautoSaveSelected = false;
            this.CurrentSelected = this.CurrentTopLeft + i;
            this.InputFieldSaveName.text = this.LSaveReferences[this.CurrentSelected].name;
        }

        this.inputNoChange = true;
        this.ReadSaveProperties(this.InputFieldSaveName.text);
        
        this.RefreshScreen();
    
        
    }

    /// <summary>
    /// Any exception while loading or reading fields lands in the catch, which shows a dash for
    /// every field. This includes the null left by the as cast when the loaded object is not a
    /// saveproperties, and a missing map.
    /// </summary>
    public void ReadSaveProperties( string _name )
    {
        this.tempProperties = null;

        try{

            this.tempProperties = pathscript.LoadFile( this.path + pathscript.savePropertiesPreName + _name + pathscript.savePropertiesFormat ) as saveproperties;
        
            this.tempPropertiesDisplay.date        = this.tempProperties.date;
            this.tempPropertiesDisplay.seed        = this.tempProperties.seed.ToString();
            // Driven distance is padded to at least four digits, so 57 becomes "0057 km".
            this.tempPropertiesDisplay.driven      = string.Format("{0:0000} km", this.tempProperties.driven);
            this.tempPropertiesDisplay.startCar    = this.tempProperties.startCar.ToString();
            this.tempPropertiesDisplay.currentCar  = this.tempProperties.currentCar.ToString();
            this.tempPropertiesDisplay.version     = "v" + this.tempProperties.version;
            this.tempPropertiesDisplay.mapName     = this.tempProperties.map.map.mapName;
        } catch {
            this.tempPropertiesDisplay.date        = "-";
            this.tempPropertiesDisplay.seed        = "-";
            this.tempPropertiesDisplay.driven      = "-";
            this.tempPropertiesDisplay.startCar    = "-";
            this.tempPropertiesDisplay.currentCar  = "-";
            this.tempPropertiesDisplay.version     = "-";
            this.tempPropertiesDisplay.mapName     = "-";

        }

    }

    /// <summary>
    /// In the main menu the load happens at once. In game the other prompts are closed and the load
    /// confirmation is shown.
    /// </summary>
    public void PressedLoad()
    {
        if (inMainMenu)
        {
            this.PressedLoadYes();
        } else 
        {
            this.PressedDeleteNo();
            this.PressedSaveNo();
            this.PressedLoadLastNo();
            this.ButtonLoad.SetActive(false);
            this.ButtonLoadYesNo.SetActive(true);
        }
    }
    
    /// <summary>
    /// _name is a full file path. When the file is missing, the method only logs.
    /// </summary>
    public void Load( string _name )
    {
        if( File.Exists( _name ) )
        {
            Debug.Log("CLOG Load: " + _name);


            // Only a connected client that is not the host disconnects before the scene change.
            if (!syncScript.IsHost () && syncScript.IsConnected ()) {
                syncScript.Disconnect ();
            }

            DataFromMenuScript.s.ResetStuff();

            DataFromMenuScript.s.SetLoad(true);
                
            DataFromMenuScript.s.savefilename = _name;
            menuhandler.s.LoadScene();

        } else 
        {
            Debug.Log("CLOG Load Failed (File Doesn't Exist): "  + _name);
        }
    }
    
    /// <summary>
    /// Loads a data file into savedatascript.s.data. FixLoadStuff runs only when the result is a
    /// savedata; otherwise data is left null.
    /// </summary>
    public void   ReadSave(string _name)
    {
        savedatascript.s.data = pathscript.LoadFile( _name ) as savedata;

        if (savedatascript.s.data != null)
        {
            savedatascript.s.FixLoadStuff();
        }       
    }

    /// <summary>
    /// Builds the data file path from the typed name. An existing file opens the overwrite prompt,
    /// and a new name saves at once.
    /// </summary>
    public void PressedSave()
    {
        this.PressedDeleteNo();
        this.PressedLoadNo();
        this.PressedLoadLastNo();
        
        string fileName = pathscript.UnFuckStringBecauseItIsFuckedByDefault( pathscript.saveDataPreName + TextSaveNameInput.text );

        this.tempStringSaveData = this.path + fileName + pathscript.saveDataFormat;

        if ( File.Exists(this.tempStringSaveData) )
        {
            this.ButtonSave.SetActive(false);
            this.ButtonSaveYesNo.SetActive(true);
        } else
        {
            this.SaveAndRefresh();
        }
    }

    /// <summary>
    /// Writes the save under the typed name with mainscript.s.menuBackGroundSaveSprite as its
    /// thumbnail, rereads the folder and selects the new entry.
    /// </summary>
    public void SaveAndRefresh()
    {
        Debug.Log("CLOG PressedSave"); 

        this.Save( mainscript.s.menuBackGroundSaveSprite, this.TextSaveNameInput.text );

        this.ReadFiles();
        
        // Cleared so that nothing stays selected when the saved name is not found in the reread
        // list.
        this.selected = false;

        for (int i = 0; i < this.LSaveReferences.Count; i++)
        {
            if ( this.LSaveReferences[i].name == this.savedName)
            {
                // The found index stays on the current page only within its first savePerPage - 1
                // slots; otherwise the page moves to start at it. The clamp in RefreshScreen may
                // then move the top, but CurrentSelected keeps the absolute index, so the
                // highlight still follows it.
                if ( i >= this.CurrentTopLeft && i < (this.CurrentTopLeft + (this.savePerPage-1)) )
                {
                    this.SelectSlot(i-this.CurrentTopLeft);
                    break;
                } else 
                {
                    this.CurrentTopLeft = i;
                    this.SelectSlot(0);
                    break;
                }
            }
        }

        this.RefreshScreen(); 

        // Set after the redraw because RefreshScreen hides GSaved. The save button stays hidden
        // until the next RefreshScreen.
        this.GSaved.SetActive(true);
        this.ButtonSave.SetActive(false);
    }

    public void   PressedLoadNo()
    {
        this.ButtonLoad.SetActive(true);
        this.ButtonLoadYesNo.SetActive(false);

        this.RefreshScreen();
    }

    /// <summary>
    /// Builds the data file path of the selection; the list branch relies on CurrentSelected as
    /// last set by SelectSlot.
    /// </summary>
    public void   PressedLoadYes()
    {
        if (this.BautoSaveSelected)
        {
            this.Load( this.path + pathscript.saveDataPreName + this.AutoSaveReference.name + pathscript.saveDataFormat );

        } else 
        {
            this.Load( this.path + pathscript.saveDataPreName + this.LSaveReferences[this.CurrentSelected].name + pathscript.saveDataFormat );
        }
    }

    public void   PressedSaveNo()
    {
        this.ButtonSave.SetActive(true);
        this.ButtonSaveYesNo.SetActive(false);

        RefreshScreen();
    }

    public void   PressedSaveYes()
    {
        this.SaveAndRefresh();
    }

    public void   PressedDeleteNo()
    {
        this.ButtonDelete.SetActive(true);
        this.ButtonDeleteYesNo.SetActive(false);

        this.RefreshScreen();
    }

    /// <summary>
    /// Deletes the selection's thumbnail, properties and data files, each only if it exists, then
    /// clears the name and rereads the folder. A save that lacks some of its files is removed as
    /// far as its files exist.
    /// </summary>
    public void   PressedDeleteYes()
    {
        this.ButtonDelete.SetActive(true);
        this.ButtonDeleteYesNo.SetActive(false);

        this.selected = false;

        if (this.BautoSaveSelected)
        {
            this.tempStringThumb      = this.path + pathscript.saveThumbnailPreName + this.AutoSaveReference.name + pathscript.saveThumbnailFormat;
            this.tempStringProperties = this.path + pathscript.savePropertiesPreName + this.AutoSaveReference.name + pathscript.savePropertiesFormat;
            this.tempStringData       = this.path + pathscript.saveDataPreName       + this.AutoSaveReference.name + pathscript.saveDataFormat;
        } else 
        {
            this.tempStringThumb      = this.path + pathscript.saveThumbnailPreName + this.LSaveReferences[this.CurrentSelected].name + pathscript.saveThumbnailFormat;
            this.tempStringProperties = this.path + pathscript.savePropertiesPreName + this.LSaveReferences[this.CurrentSelected].name + pathscript.savePropertiesFormat;
            this.tempStringData       = this.path + pathscript.saveDataPreName       + this.LSaveReferences[this.CurrentSelected].name + pathscript.saveDataFormat;
        }

        if (File.Exists(this.tempStringThumb))      File.Delete(this.tempStringThumb);
        if (File.Exists(this.tempStringProperties)) File.Delete(this.tempStringProperties);
        if (File.Exists(this.tempStringData))       File.Delete(this.tempStringData);

        this.InputFieldSaveName.text = "";
        this.Refresh();
    }

    public void   PressedDelete()
    {
        this.PressedLoadNo();
        this.PressedSaveNo();
        this.PressedLoadLastNo();
        this.ButtonDelete.SetActive(false);
        this.ButtonDeleteYesNo.SetActive(true);
    }

    /// <summary>
    /// Hides the screen and resets the selection and page, so the next Open starts on the first
    /// page.
    /// </summary>
    public void   PressedBack()
    {
        this.gameObject.SetActive(false);
        this.selected = false;
        this.CurrentTopLeft = 0;
    }

    /// <summary>
    /// Redraws everything from the shared fields. It first clamps the page and hides every
    /// confirmation, GSaved and the can't-save text, so any redraw closes an open prompt.
    /// </summary>
    public void   RefreshScreen()
    {
        this.ClampCurrentTopLeft();


        this.ButtonSaveYesNo.SetActive(false);
        this.ButtonLoadYesNo.SetActive(false);
        this.ButtonDeleteYesNo.SetActive(false);
        this.ButtonLoadLastYesNo.SetActive(false);
        this.TextCantSave.gameObject.SetActive(false);
        cantSave = false;
        
        // Sleeping blocks saving only while a mainscript and a player exist.
        if (mainscript.s != null && mainscript.s.player != null)
        {
            
            if (mainscript.s.sleeping)
            {
                this.cantSave = true;
                this.TextCantSave.text = l.g(w.cantSave)+"\n"+l.g(w.whileSleeping);
            } 

        } 

       
        if (CanContinue())
        {
            this.ButtonLoadLast.SetActive(true);
        } else 
        {
            this.ButtonLoadLast.SetActive(false);
        }


        this.GSaved.SetActive(false);
        
        // Slots past the end of the list keep their old sprite and text; the ButtonGameObjects
        // loop further down hides them.
        for (int i = 0; i < this.ButtonImages.Length; i++)
        {
            if ( ( this.CurrentTopLeft + i ) < this.LSaveReferences.Count )
            {
                this.ButtonImages[i].sprite   = this.LSaveReferences[this.CurrentTopLeft + i].sprite;
                this.ButtonNameTexts[i].text  = this.LSaveReferences[this.CurrentTopLeft + i].name;
                this.ButtonNameTexts[i].color = this.LSaveReferences[this.CurrentTopLeft + i].lastSave ? this.ColorLastSaveName : this.ColorDefSaveName ;
            }
        }

        if (this.AutoSaveReference == null)
        {
            this.ButtonAutoSaveGameObject.SetActive(false);
        } else 
        {
            this.ButtonAutoSaveGameObject.SetActive(true);
            this.ButtonAutoSaveImage.sprite   = this.AutoSaveReference.sprite;
            this.ButtonAutoSaveText.text      = this.AutoSaveReference.name;
            this.ButtonAutoSaveText.color     = this.AutoSaveReference.lastSave ? this.ColorLastSaveName : this.ColorDefSaveName ;
        }

        // Page count is saveCount divided by savePerPage, rounded up. 13 saves give 2, plus 1 for
        // the remainder, so 3 pages; zero saves give 0.
        this.savePageCount = this.saveCount / this.savePerPage;

        if ((this.saveCount % this.savePerPage) != 0)
        {
            this.savePageCount++;
        }

        // The current page is the top index divided by savePerPage, plus one. With scrollStep 2
        // the top can sit mid-page, so top 4 reads page 1 while the slots show saves 4 to 9.
        this.TextPage.text = l.g(w.mpage) + ": " + (((this.CurrentTopLeft) / this.savePerPage + 1)).ToString() +"/"+this.savePageCount.ToString();

        if (this.selected)
        {
            this.TextInfoObj.gameObject.SetActive(true);
            this.ButtonLoad.SetActive(true);
            this.ButtonDelete.SetActive(true);

            if (this.BautoSaveSelected)
            {
                this.TextInfoName.text    = l.g(w.mname)   + ": " + this.AutoSaveReference.name;
                this.TextInfoDate.text    = l.g(w.mdate)   + ": " + this.tempPropertiesDisplay.date;
                this.TextInfoSeed.text    = l.g(w.mseed)   + ": " + this.tempPropertiesDisplay.seed;
                this.TextInfoDriven.text  = l.g(w.mdriven) + ": " + this.tempPropertiesDisplay.driven;
                this.TextInfoVersion.text = l.g(w.mversion)+ ": " + this.tempPropertiesDisplay.version;
                this.TextMapName.text     = this.tempPropertiesDisplay.mapName;
                
                this.ButtonAutoSaveSelection.color = this.ColorSelected;

                for (int i = 0; i < this.ButtonSelections.Length; i++)
                {
                    this.ButtonSelections[i].color = this.ColorUnSelected;
                }
            } else 
            {
                this.TextInfoName.text    = l.g(w.mname)   + ": " + this.LSaveReferences[this.CurrentSelected].name;
                this.TextInfoDate.text    = l.g(w.mdate)   + ": " + this.tempPropertiesDisplay.date;
                this.TextInfoSeed.text    = l.g(w.mseed)   + ": " + this.tempPropertiesDisplay.seed;
                this.TextInfoDriven.text  = l.g(w.mdriven) + ": " + this.tempPropertiesDisplay.driven;
                this.TextInfoVersion.text = l.g(w.mversion)+ ": " + this.tempPropertiesDisplay.version;
                this.TextMapName.text     = this.tempPropertiesDisplay.mapName;

                this.ButtonAutoSaveSelection.color = this.ColorUnSelected;

                for (int i = 0; i < this.ButtonSelections.Length; i++)
                {
                    // Only the slot whose absolute index equals CurrentSelected lights up. If the
                    // selection has been scrolled off the page, no slot lights.
                    this.ButtonSelections[i].color = (i == (this.CurrentSelected - this.CurrentTopLeft)) ? this.ColorSelected : this.ColorUnSelected;
                }
            }

        } else 
        {
            this.ButtonLoad.SetActive(false);
            this.ButtonDelete.SetActive(false);
            this.TextInfoObj.gameObject.SetActive(false);

            this.ButtonAutoSaveSelection.color = this.ColorUnSelected;

            for (int i = 0; i < this.ButtonSelections.Length; i++)
            {
                this.ButtonSelections[i].color = this.ColorUnSelected;
            }
        }

        if ( this.CanScrollUp() )
        {
            this.ButtonUp.SetActive(true);
            this.ButtonUpFast.SetActive(true);
            this.ButtonUpJump.SetActive(true);
        } else 
        {
            this.ButtonUp.SetActive(false);
            this.ButtonUpFast.SetActive(false);
            this.ButtonUpJump.SetActive(false);
        }

        if ( this.CanScrollDown() )
        {
            this.ButtonDown.SetActive(true);
            this.ButtonDownFast.SetActive(true);
            this.ButtonDownJump.SetActive(true);
        } else 
        {
            this.ButtonDown.SetActive(false);
            this.ButtonDownFast.SetActive(false);
            this.ButtonDownJump.SetActive(false);
        }

        for (int i = 0; i < this.ButtonGameObjects.Length; i++)
        {
            this.ButtonGameObjects[i].SetActive( (this.CurrentTopLeft + i) < this.saveCount );
        }

        // && binds before ||, so saving is hidden in the main menu, after death while a mainscript
        // exists, or with the autosave selected even when there is no mainscript.
        if (this.inMainMenu || (mainscript.s != null && mainscript.s.died || this.BautoSaveSelected) )
        {
            this.ButtonSave.SetActive(false);
            this.InputFieldSaveNameObj.SetActive(false);

        } else if (cantSave)
        {
            // In this branch the name input keeps whatever visibility it had before.
            this.ButtonSave.SetActive(false);
            this.TextCantSave.gameObject.SetActive(true);
        } else 
        {
            this.ButtonSave.SetActive( this.CanSave() );
            this.InputFieldSaveNameObj.gameObject.SetActive(true);
        }

    }

    public bool CanScrollUp()
    {
        return this.CurrentTopLeft > 0 ;
    }

    /// <summary>
    /// Down is allowed while some save lies past the last visible slot: top 6 with 13 saves gives
    /// 12 &lt; 13, so it is allowed.
    /// </summary>
    public bool CanScrollDown()
    {
        return (this.CurrentTopLeft+this.savePerPage) < this.saveCount ;
    }

    /// <summary>
    /// Only an empty name blocks saving. The text read is TextSaveNameInput, not
    /// InputFieldSaveName.text.
    /// </summary>
    public bool CanSave()
    {
        return TextSaveNameInput.text.Length != 0;
    }

    /// <summary>
    /// Skips exactly one call after SelectSlot. Any other call redraws and then clears selected, so
    /// the cleared selection shows from the next redraw.
    /// </summary>
    public void OnRefreshSaveNameInput()
    {
        if (this.inputNoChange)
        {
            this.inputNoChange = false;
            return;
        } else {
            this.RefreshScreen();
            this.selected = false;
        }
    }


    /// <summary>
    /// Rebuilds the save list from the files in path. Sprites from the previous read are destroyed
    /// first, except the shared placeholder, so repeated reads don't keep old thumbnails alive.
    /// </summary>
    public void   ReadFiles()
    {
        while (this.LSaveReferences.Count > 0) 
        {
            if (this.LSaveReferences[0].sprite != this.spriteNoImage)
            {
                Destroy(this.LSaveReferences[0].sprite);
            }
            this.LSaveReferences.RemoveAt(0);
        }

        if (this.AutoSaveReference != null && this.AutoSaveReference.sprite != null && this.AutoSaveReference.sprite != this.spriteNoImage)
        {
            Destroy(this.AutoSaveReference.sprite);
        }

        this.AutoSaveReference = null;
        this.LSaveReferences.Clear();
        
        string[] files = Directory.GetFiles(this.path);
        
        foreach (string fullFileName in files)
        {
            // A file counts as a save when its path contains both the data prefix and the data
            // extension.
            if ( ( fullFileName.Contains(pathscript.saveDataPreName) ) && ( fullFileName.Contains(pathscript.saveDataFormat) ) )
            {
                // Cuts the name by dropping path and prefix from the front and the extension from
                // the end. For path + prefix + "abc" + extension, the start is path.Length +
                // prefix length and the length is the total minus those three parts, which leaves
                // "abc".
                this.tempStringName = fullFileName.Substring(this.path.Length + pathscript.saveDataPreName.Length, fullFileName.Length  - pathscript.saveDataFormat.Length - this.path.Length - pathscript.saveDataPreName.Length);

                this.tempPath = this.path + pathscript.saveThumbnailPreName + this.tempStringName + pathscript.saveThumbnailFormat;
                pathscript.LoadImage(this.tempPath, out this.tempSprite);

                // The save named pathscript.autosaveName goes to its own slot and is not counted
                // in saveCount. A null tempSprite is replaced by spriteNoImage in both branches.
                if (this.tempStringName == pathscript.autosaveName)
                {
                    this.AutoSaveReference =  new savereference(this.tempStringName, this.tempSprite != null ? this.tempSprite : this.spriteNoImage, (this.tempStringName == mainscript.GetLastSaveName()));
                }
                else {
                    this.LSaveReferences.Add( new savereference(this.tempStringName, this.tempSprite != null ? this.tempSprite : this.spriteNoImage, (this.tempStringName == mainscript.GetLastSaveName())));
                }
            }
        }

        this.saveCount = this.LSaveReferences.Count;

        this.TextCount.text = l.g(w.mcount) + ": "+ this.saveCount.ToString();
    }

    /// <summary>
    /// Writes the three files for _text into a freshly resolved folder. The last-save record it
    /// updates is what CanContinue and the list's highlight color read.
    /// </summary>
    public void   Save( Texture2D _thumbnail, string _text )
    {
        this.RefreshPath();
        
        this.savedName = pathscript.UnFuckStringBecauseItIsFuckedByDefault(_text);

        // The properties file is written before the game data, and the last-save record is updated
        // only when the game data file was written. The thumbnail is written last.
        savedatascript.s.RefreshProperties();
        pathscript.SaveFile<saveproperties>( this.path + pathscript.savePropertiesPreName + this.savedName + pathscript.savePropertiesFormat, savedatascript.s.properties );
        
        savedatascript.s.SaveToData();
        
        if (pathscript.SaveFile<savedata>( this.path + pathscript.saveDataPreName + this.savedName + pathscript.saveDataFormat, savedatascript.s.data ))
        {
            // The record stores the running build version, so CanContinue rejects this save once
            // the version differs.
            mainscript.SetLastSavePath(this.path + pathscript.saveDataPreName + this.savedName + pathscript.saveDataFormat, Application.version);
            mainscript.SetLastSaveName(this.savedName);
        }

        savedatascript.s.PostSave();

        pathscript.SaveImage(this.path + pathscript.saveThumbnailPreName + this.savedName + pathscript.saveThumbnailFormat, _thumbnail);
    }

    /// <summary>
    /// The order is the upper bound, then rounding down to scrollStep, then the zero floor. With 12
    /// saves the bound 12 - 5 = 7 rounds to 6; with 3 saves it gives -2, which the floor turns into
    /// 0.
    /// </summary>
    public void   ClampCurrentTopLeft()
    {
        if (this.CurrentTopLeft > (this.saveCount-(this.savePerPage-1)) )
        {
            this.CurrentTopLeft = (this.saveCount-(this.savePerPage-1));
        }

        this.CurrentTopLeft = (this.CurrentTopLeft/this.scrollStep)*this.scrollStep;

        if ( this.CurrentTopLeft < 0 )
        {
            this.CurrentTopLeft = 0;
        }
    }
    
    public void Refresh()
    {
        this.ReadFiles();
        this.RefreshScreen();
    }

    /// <summary>
    /// True only when the recorded last save matches this exact application version and its file
    /// still exists.
    /// </summary>
    public bool CanContinue()
    {
        return ( mainscript.GetLastSaveVersion() == Application.version && File.Exists( mainscript.GetLastSavePath() ) );
    }

    /// <summary>
    /// Follows the pattern of PressedLoad; in game the confirmation appears only while CanContinue
    /// holds.
    /// </summary>
    public void PressedLoadLast()
    {
        

        if (this.inMainMenu)
        {
            this.PressedLoadLastYes();
        } else 
        {
            this.PressedDeleteNo();
            this.PressedLoadNo();
            this.PressedLoadLastNo();
            
            this.ButtonLoadLast.SetActive(false);
            this.ButtonLoadLastYesNo.SetActive(this.CanContinue());
        }
    }

    public void PressedLoadLastNo()
    {
        this.ButtonLoadLast.SetActive(this.CanContinue());
        this.ButtonLoadLastYesNo.SetActive(false);
    }

    /// <summary>
    /// Rechecks CanContinue, so a missing file or a version mismatch leads to no load.
    /// </summary>
    public void  PressedLoadLastYes()
    {
        if (this.CanContinue())
        {
            
            this.Load( mainscript.GetLastSavePath() );

        }
    }
}
