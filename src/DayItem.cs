/*
 * A level-select tile for one day of a level. SetLevelDay deactivates the tile when that day does
 * not exist; otherwise it shows the one-based day number and freezes each star sprite on its "on"
 * or "off" frame. Clicking fades the label out and back in, then stores the level and day in
 * PlayerInfo as a repeat and loads the Shop scene.
 */
using UnityEngine;

public class DayItem : Button {

    public TextMesh text;
    public PackedSprite[] stars;
    public PackedSprite sprite;

    public int level;
    public int day;
    
	void Start () {
	}

    public void SetLevelDay(int level, int day) {
        this.level = level;
        this.day = day;
        bool exists = day < LevelInfo.LevelDayCount(level);
        gameObject.SetActive(exists);
        if (!exists) return;
        
        text.text = (day + 1).ToString();
        
        int cnt = PlayerInfo.GetStarCountForDay(level, day);
        for (int i = 0; i < stars.Length; i++) {
            // Stars with an index below the earned count light up: with 2 stars earned, stars 0
            // and 1 play "on" and the rest play "off".
            if (i <= cnt - 1) {
                stars[i].PlayAnim("on");
            } else {
                stars[i].PlayAnim("off");
            }
            stars[i].PauseAnim();
        }
    }
    
    public override void Clicked() {
        // Ignores clicks on tiles that SetLevelDay deactivated or whose sprite is hidden.
        if (!gameObject.activeInHierarchy || (sprite != null && sprite.IsHidden())) return;
        if (text != null) {
            // The scene switch runs only in the second tween's completion handler, so a tile
            // without text loads nothing.
            text.alphaTo(.25f, 0).setOnCompleteHandler((tween) => {
                text.alphaTo(.25f, 1).setOnCompleteHandler((tween2) => {
                    PlayerInfo.CurrentLevel = level;
                    PlayerInfo.SetLevelDay(level, day);
                    PlayerInfo.IsRepeatingLevel = true;
                    LoadingManager.LoadScene("Shop");
                });
            });
        }
    }
}
