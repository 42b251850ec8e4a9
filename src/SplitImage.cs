using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SplitImage : MonoBehaviour {

	public List<Texture2D> imageTiles;//list result split sprites

    /// <summary>
    /// Cuts the picture into rateSplit x rateSplit tiles named "1" up to n*n, row by row from the
    /// bottom-left, as GetPixels counts from the bottom.
    /// </summary>
    public List<Texture2D> Split(Texture2D image) {
         int _n = GamePlayController.rateSplit;   //rate of splition sprite 
		// Grid area of 420x280 pixels, e.g. 140x93 per tile for a 3x3 grid.
		int _width = 420 / _n;//size of pixel of which split from sprite
		int _height = 280 / _n;

       int _count = 0;//to set name for those sprite
		for (int y = 0; y < _n; y++) {
			for (int x = 0; x < _n; x++) {
				_count++;
				Texture2D _tex = new Texture2D (_width, _height);//set texture
				_tex.SetPixels (image.GetPixels (x * _width, y * _height, _width, _height));//set pixels
				_tex.Apply ();
				_tex.name = _count.ToString ();//set name 
				// Tiles are added to the same list on every call and the list itself is returned,
				// so callers see tiles from earlier calls unless it was emptied.
				imageTiles.Add (_tex);//add to list result split sprites
			}
		}
		return imageTiles;//return
    }
}
