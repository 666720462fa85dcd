/*
 * Shows the player's active skills as touchable icon buttons, each with a row of mana pips under
 * it, and turns touches or Talent key presses into skill activations. AddIconsToTexture rebuilds
 * the buttons and pips from the talents that have icons. UpdatePanel then marks each skill as
 * usable or not and swaps the icon and pip frames to match. CheckTouch is polled with a pointer
 * position, shows hover and press highlights and a tooltip, and activates at most one skill per
 * call, which refreshes the panel. The skills, buttons, manas, canBeUsed and UV arrays share one
 * index per skill.
 */
using UnityEngine;
using System.Collections;

public class SkillPanel : MonoBehaviour {
	public Texture2D skillIcon;
	public Texture2D disabledSkillIcon;
	public int margin = 10;
	public int iconMargin = 5;
	public int skillsPerColumn = 5;
	Texture2D skillBar;
	Rect skillBarRect;
	public int borderWidth;
	public int borderHeight;
	
	public int xMargin;
	public int yMargin;
	
	Talent[] skills;
	UVRect[] skillUVs; // list of skill icons on the texture
	UVRect[] passiveUVs; // list of greyed or darkened skills
	
	GUITouchableSprite[] buttons;
	
	class ManaCost {
		public GUISprite[] manaSprites;	
	}
	
	ManaCost[] manas;
	public int manaCostSpacing = 15;
	public int manaCostYOffset = -10;
	
	GUISprite over, down;
	
	bool[] canBeUsed;
	
	bool skillsTut = false;
	
	public bool isInitialized;
	
	public static SkillPanel instance;
	void Awake() {
		instance = this;
	}
	
	void Start () {
		isInitialized = true;
		TalentLogic p = (TalentLogic)PlayerLogic.Instance.GetComponent(typeof(TalentLogic));

		AddIconsToTexture(p);
		UpdatePanel(p);
		skillsTut = false;
		CreateHilights();


	}
	
	void CreateHilights() {
		over = GUIPanels.instance.CreateElement("skill.over");
		down = GUIPanels.instance.CreateElement("skill.down");
		over.hidden = true;
		down.hidden = true;
	}
	
	public void AddIconsToTexture(TalentLogic talents) {
		// Removes the sprites from an earlier build so that repeated calls do not stack icons on
		// top of each other.
		if(buttons != null) {
			for(int i = 0; i < buttons.Length; ++i) {
				if(buttons[i] != null) {
					GUISpriteUI.instance.removeSprite(buttons[i]);

					if(manas[i] != null) {
						for(int j = 0; j < manas[i].manaSprites.Length; ++j) {
							GUISpriteUI.instance.removeSprite(manas[i].manaSprites[j]);
						}
					}
				}
			}
			buttons = null;
			manas = null;
			skills = null;
		}
		
		Talent[] t = talents.GetActiveTalents ();
		// Keeps only non-null talents that have an icon, packed to the front, then trims the array
		// to that count.
		Talent[] t2 = new Talent[talents.GetSkillCount()];
		int ii=0;
		foreach(Talent tt2 in t) {
			if(tt2 != null && tt2.skillIcon != null) t2[ii++] = tt2;
		}
		System.Array.Resize(ref t2, ii);
		
		// With no such talents the method returns before allocating, which leaves skills and
		// buttons null; UpdatePanel, Hide, Show and CheckTouch then do nothing.
		if(t2 == null || t2.Length == 0) return;
			
		skillUVs = new UVRect[t2.Length];
		passiveUVs = new UVRect[t2.Length];
		buttons = new GUITouchableSprite[t2.Length];
		manas = new ManaCost[t2.Length];
		
		canBeUsed = new bool[t2.Length];
		
		skills = t2;
		int count = 0;
		foreach(Talent tt in t2) {
			if(tt == null || tt.skillIcon == null) continue;
			Debug.Log("Added "+tt.name);
			
			skillUVs[count] = new UVRect(tt.activeSkillIconRect,GUISpriteUI.instance.textureSize);
			passiveUVs[count] = new UVRect(tt.passiveSkillIconRect,GUISpriteUI.instance.textureSize);
			
			Rect size = tt.activeSkillIconRect;
			
			buttons[count] = (GUITouchableSprite)GUIPanels.instance.CreateListElement("skills", skillUVs[count], (int)size.width,(int)size.height,count);
			
			manas[count] = new ManaCost();
			// The pip row is centred on the button: y is negated and moved down by the button
			// height plus manaCostYOffset, and x is moved to the button's middle.
			Vector2 pos = buttons[count].clientTransform.position;
			
			pos.y = -pos.y;
			pos.y += buttons[count].height + manaCostYOffset;
			pos.x += buttons[count].width/2;
			// Pips start gray when the cost exceeds the player's current mana; UpdateManaCosts
			// later recolours them by usability.
			CreateManaCosts(manas[count], tt.manaCost, tt.manaCost > PlayerLogic.Instance.entity.characterSheet.mana, pos);

			count++;
		}
		
		if(!ControlLogic.Instance.visible) Hide();
	}
	
	void CreateManaCosts(ManaCost manaCost, int cost, bool passive, Vector2 pos) {
		manaCost.manaSprites = new GUISprite[cost];
		for(int i = 0; i < cost; ++i) {
			// Centres the row on pos. For cost 3 and spacing 15, integer division gives -22, so
			// the pips sit at -22, -7 and 8.
			int x = (-cost*manaCostSpacing/2) + i * manaCostSpacing;
			manaCost.manaSprites[i] = GUIPanels.instance.CreateElement(!passive?"manacounter":"manacountergray", 
				pos + new Vector2(x,0),
				-16);
		}
	}
	
	public void Hide() {
		if(buttons != null) {
			foreach(GUISprite g in buttons) GUISpriteUI.instance.hideSprite(g);
			
			foreach(ManaCost m in manas) foreach(GUISprite manaSprite in m.manaSprites) GUISpriteUI.instance.hideSprite(manaSprite);
		}
	}
	
	public void Show() {
		if(buttons != null) {
			foreach(GUISprite g in buttons) GUISpriteUI.instance.showSprite(g);
			
			foreach(ManaCost m in manas) foreach(GUISprite manaSprite in m.manaSprites) GUISpriteUI.instance.showSprite(manaSprite);
		}
	}
	
	public void UpdatePanel(TalentLogic talents) {
		if(skills == null) return;
		// Shows the skills tutorial once after each Start, and also the shaman tutorial when
		// tutorials are enabled and the first skill is Wind Strike.
		if(!skillsTut && skills.Length > 0) {
			skillsTut = true;
			IngameUI.instance.ShowTutorial("TUTORIAL_SKILLS");
			if(Meta.tutorialsEnabled && skills[0].name == "Wind Strike") {
				IngameUI.instance.ShowTutorial("TUTORIAL_SHAMAN");
			}
		}
		
		for(int i = 0; i < skills.Length; ++i) {
			if(skills[i] == null) continue;
			Talent tal = skills[i];
			// A skill is usable only if the player can attack and the talent has mana. Targeted
			// skills also need a current target that passes CanBeUsed; other skills are checked
			// against the player.
			if(PlayerLogic.Instance.entity.CanAttack() && tal.HasMana()) {
				if(tal.isTargeted) {
					
					MapEntity target = ControlLogic.Instance.currentTarget;
					if(target != null && tal.CanBeUsed(target)) {
						canBeUsed[i] = true;
					} else {
						canBeUsed[i] = false;
					}
				} else {
					if(tal.CanBeUsed(PlayerLogic.Instance.entity)) {
						canBeUsed[i] = true;
					} else {
						canBeUsed[i] = false;
					}
				}
			} else {
				canBeUsed[i] = false;	
			}
			
			// The icon frame follows usability: the active frame when usable, the passive frame
			// otherwise.
			if(canBeUsed[i]) {
				buttons[i].uvFrame = skillUVs[i];
			} else {
				buttons[i].uvFrame = passiveUVs[i];
			}
		}
		
		UpdateManaCosts();
	}
	
	void UpdateManaCosts() {
		// Relies on manas and canBeUsed having one entry per skill, since AddIconsToTexture
		// allocates both from the same array length.
		for(int j = 0; j < manas.Length; ++j) {
				foreach(GUISprite manaSprite in manas[j].manaSprites) {
					if(canBeUsed[j]) {
						manaSprite.uvFrame = GUIPanels.instance.GetUV("manacounter");
					}
					else {
						manaSprite.uvFrame = GUIPanels.instance.GetUV("manacountergray");
					}
				}
		}
	}
	
	/// <summary>
	/// Targeted skills are aimed at the current target and others at the player. The panel is
	/// refreshed afterwards because an activation can change mana and usability.
	/// </summary>
	void ActivateSkill(int i) {
		MapEntity target;
		if(skills[i].isTargeted) {
			target = ControlLogic.Instance.currentTarget;
		} else {
			target = PlayerLogic.Instance.entity;	
		}
		Debug.Log("activating "+skills[i].name+" on "+target.name);
		skills[i].Activate(target);
		UpdatePanel((TalentLogic)PlayerLogic.Instance.GetComponent(typeof(TalentLogic)));
	}
	
	// returns true if one of the skills was clicked
	public bool CheckTouch(Vector2 position, out bool endTurn, ref bool onButton) {
		if(skills == null) {
			endTurn = false;
			return false;
		}
		// Flips y against the screen height before the buttons are hit-tested.
		position.y = Screen.height-position.y;
		
		// Both highlights are hidden on every call and shown again only for a skill under the
		// pointer or a key still held down.
		over.hidden = true;
		down.hidden = true;
		for(int i = 0; i < skills.Length; ++i) {
			if(buttons[i].hitTest(position)) {
				Vector2 p = buttons[i].clientTransform.position;
				p.y += Screen.height*1.2f;
				p.x -= Screen.width/2;
				onButton = true;
				
				ControlLogic.Instance.ShowButton(buttons[i], skills[i].GetTooltip(), p);
			}
			
			if(canBeUsed[i]) {
				// Key bindings are numbered from one, so index 0 listens to Talent 1. Releasing
				// the key activates the skill and flashes its button; holding it shows the pressed
				// highlight.
				if(Input.GetButtonUp("Talent "+(i+1))) {
					ActivateSkill(i);
					StartCoroutine(FlashButton(i));
					// endTurn reports whether this activation ends the player's turn. Returning
					// here means later skills are not checked in this call.
					endTurn = !skills[i].dontEndTurn;
					return true;
				} else if(Input.GetButton("Talent "+(i+1))) {
					down.hidden = false;
					down.copyPosition(buttons[i]);
				}
			}
			// Mouse input counts only over a usable button: holding shows the pressed highlight,
			// releasing activates the skill, and otherwise the hover highlight is shown.
			if(canBeUsed[i] && buttons[i].hitTest(position)) {
				if(Input.GetMouseButton(0)) {
					down.hidden = false;
					down.copyPosition(buttons[i]);
				} else if(Input.GetMouseButtonUp(0)) {
					ActivateSkill(i);
					endTurn = !skills[i].dontEndTurn;
					return true;
				} else {
					over.hidden = false;
					over.copyPosition(buttons[i]);
				}
			}
		}
		endTurn = false;
		return false;
	}
	
	/// <summary>
	/// Shows the pressed highlight for half a second after a key activation.
	/// </summary>
	IEnumerator FlashButton(int i) {
		down.hidden = false;
		down.copyPosition(buttons[i]);
		yield return new WaitForSeconds(0.5f);
		down.hidden = true;
	}
}
