/*
 * Records the screen size and its halves at construction, next to a fixed 768 by 1280 content
 * size.
 */
using UnityEngine;

public class Config{

	public int screenW;
	public int screenH;
	public int halfScreenW;
	public int halfScreenH;
	public int contentWidth;
	public int contentHeight;

	public Config(){
		this.screenW = Screen.width;
		this.screenH = Screen.height;
		this.halfScreenW = this.screenW / 2;
		this.halfScreenH = this.screenH / 2;
		this.contentWidth = 768; 
		this.contentHeight = 1280; 
	}

	void Update () {
	}
}
