/*
 * Replaces the text of the first Text component under the content of the ScrollRect on the scene
 * object "MessageView" with one message or a newline-joined list.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class Dummy_GameCommon{
    
    // 状態変化画像置き場
    public static string STATE_OF_LAND_TEXTURE_PATH = "texture/map/stateOfLand/";
    // 遺跡画像置き場
    public static string ARTIFACT_TEXTURE_PATH = "texture/map/artifact/";
    // GD.print[S]
    // メッセージを表示する (2022/02/21) 
    public static void PutMessage(List<string> msg){
		Text mmsg = GameObject.Find("MessageView").GetComponent<ScrollRect>().content.GetComponentInChildren<Text>();
        string tmsg = "";
        foreach (string m in msg){
            // A newline goes in only when text has already built up, so ["a","b"] gives "a\nb" and
            // an empty list clears the view.
            if (tmsg != ""){
                tmsg += "\n";
            }
            tmsg += m;
        }
        mmsg.text = tmsg;
    }
    
    // メッセージを表示する (2022/02/21) 
    public static void PutMessage(string msg){
		Text mmsg = GameObject.Find("MessageView").GetComponent<ScrollRect>().content.GetComponentInChildren<Text>();
		mmsg.text = msg;
        
    }
    // GD.print[E]
}
