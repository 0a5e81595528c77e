/*
 * Loads a Tiled TMX map from a Resources text asset and turns it into a container of tile sprites.
 * The constructor reads the map attributes, then walks the map's children in file order. Tilesets
 * and their per-tile properties go into _tileProperties, tile layers become gid lists, and object
 * groups become attribute lists with converted positions. Object groups are read in that same pass
 * and look up tile properties in landscape mode, so tilesets must come before object groups in the
 * file. Next, every non-zero gid is laid out as a sprite from the atlas named after the first
 * tileset's image. In landscape mode the grid is rotated and the map size swapped. The getters
 * then expose sizes, layers, object groups and tile properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Container holding one sprite per non-empty tile cell; all parsed map data stays in the private
/// fields below for the getters.
/// </summary>
public class TFTMXTiledMap : FContainer
{
    private int _mapSizeWidth;
    private int _mapSizeHeight;
    private float _tileSizeWidth;
    private float _tileSizeHeight;

    private float _scale;

    private bool _isLandscape;

    private List<TFTMXTilesetInfo> _tilesets = new List<TFTMXTilesetInfo>();
    private List<TFTMXLayerInfo> _layers = new List<TFTMXLayerInfo>();
    private List<TFTMXObjectGroup> _objectGroups = new List<TFTMXObjectGroup>();
    /// <summary>
    /// Custom properties keyed by global tile id, filled by LoadTileset; a gid with a tile entry
    /// but no properties maps to an empty list, and other gids are absent.
    /// </summary>
    private Dictionary<int, List<KeyValuePair<string, string>>> _tileProperties = new Dictionary<int, List<KeyValuePair<string, string>>>();

    public TFTMXTiledMap(string fileName, bool isPortrait)
    {
        // Makes the container order children by the sortZ each sprite gets from its layer index.
        shouldSortByZ = true;

        // Landscape mode rotates the sprite layout and the object positions, and swaps the
        // reported map width and height.
        _isLandscape = !isPortrait;

        if (_isLandscape)
        {
            if (Futile.resourceSuffix == "_scale4")
            {
                _scale = 0.25f;
            }
            else
            {
                _scale = 0.5f;
            }
        }
        else
        {
            _scale = 0.25f;
        }

        // This is the value used for all scaling below, e.g. a 64-pixel TMX tile becomes 16 units.
        _scale = 0.25f;

        // fileName is a Resources path without extension; the text is copied out before the asset
        // is unloaded.
        TextAsset textAsset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        if (!textAsset)
        {
            Debug.Log("FTiledScene: Couldn't load the xml data from: " + fileName);
        }

        string xmlData = textAsset.ToString();
        Resources.UnloadAsset(textAsset);

        XMLReader xmlReader = new XMLReader();
        XMLNode node = xmlReader.read(xmlData);
        // Only the first child of the parsed document is taken as the map element; any other tag
        // throws.
        XMLNode mapNode = node.children[0] as XMLNode;  // Node map
        if (mapNode.tagName != "map")
        {
            throw new Exception("Root element is not map.");
        }


        // Only TMX version "1.0" with orthogonal orientation is accepted; anything else throws
        // before any layout is done.
        string mapFormatVersion = mapNode.attributes["version"];
        if (mapFormatVersion != "1.0")
        {
            throw new Exception(string.Format("TMXFormat: Unsupported TMX version: {0}", mapFormatVersion));
        }

        string orientation = mapNode.attributes["orientation"];
        if (orientation != "orthogonal")
        {
            throw new Exception(string.Format("TMXFormat: Unsupported map orientation: {0}", orientation));
        }

        // Map size stays in tiles, while tile sizes are multiplied by _scale, so every position
        // below is in scaled units.
        _mapSizeWidth = int.Parse(mapNode.attributes["width"]);
        _mapSizeHeight = int.Parse(mapNode.attributes["height"]);
        _tileSizeWidth = float.Parse(mapNode.attributes["tilewidth"]) * _scale;
        _tileSizeHeight = float.Parse(mapNode.attributes["tileheight"]) * _scale;

        foreach (XMLNode childNode in mapNode.children)
        {
            if (childNode.tagName == "tileset")
            {
                TFTMXTilesetInfo tileset = new TFTMXTilesetInfo();
                tileset.name = childNode.attributes["name"];
                // These four attributes are read without a presence check, unlike visible and
                // opacity on layers.
                tileset.firstgid = int.Parse(childNode.attributes["firstgid"]);
                tileset.spacing = int.Parse(childNode.attributes["spacing"]);
                tileset.margin = int.Parse(childNode.attributes["margin"]);

                // Tileset tile sizes are stored unscaled, unlike _tileSizeWidth and
                // _tileSizeHeight.
                tileset.tileSizeWidth = float.Parse(childNode.attributes["tilewidth"]);
                tileset.tileSizeHeight = float.Parse(childNode.attributes["tileheight"]);

                _tilesets.Add(tileset);

                // Filling _tileProperties here makes the Name properties available to object
                // groups that come later in the file.
                LoadTileset(childNode, tileset);
            }
            else if (childNode.tagName == "layer" && childNode.children.Count > 0)
            {
                TFTMXLayerInfo layer = new TFTMXLayerInfo();
                layer.name = childNode.attributes["name"];
                layer.layerSizeWidth = int.Parse(childNode.attributes["width"]);
                layer.layerSizeHeight = int.Parse(childNode.attributes["height"]);
                if (childNode.attributes.ContainsKey("visible"))
                {
                    // Only the literal "0" hides a layer; a missing attribute means visible.
                    layer.visible = childNode.attributes["visible"] != "0";
                }
                else
                {
                    layer.visible = true;
                }
                if (childNode.attributes.ContainsKey("opacity"))
                {
                    // Converts TMX opacity from 0..1 to 0..255, e.g. "0.5" gives 127.5.
                    layer.opacity = 255.0f * float.Parse(childNode.attributes["opacity"]);
                }
                else
                {
                    layer.opacity = 255.0f;
                }

                _layers.Add(layer);

                LoadLayer(childNode, layer);
            }
            else if (childNode.tagName == "objectgroup")
            {
                TFTMXObjectGroup group = new TFTMXObjectGroup();
                group.groupName = childNode.attributes["name"];

                _objectGroups.Add(group);

                LoadObjectGroup(childNode, group);
            }
        }

        // The atlas name comes from the first tileset's image, e.g. "Cave.png" gives
        // "Levels/Cave/Cave"; that single atlas serves every layer.
        String sheetName = string.Format("Levels/{0}/{0}", _tilesets[0].sourceImage.Replace(".png", string.Empty));
        int playerCharacter = 1;

        FAtlas spriteSheet = Futile.atlasManager.GetAtlasWithName(sheetName);

        // Layout uses the tile width for both axes, so cells are treated as square.
        float tileSizeSquare = _tileSizeWidth;
        float halfTile = _tileSizeWidth / 2;

        int layerIndex = 0;
        foreach (TFTMXLayerInfo layer in _layers)
        {
            // TMX row 0 is the top, so layout starts at the top cell's centre and moves down, e.g.
            // 10 rows of 16 units give 8 + 9 * 16 = 152.
            float yPos = halfTile + ((layer.layerSizeHeight - 1) * tileSizeSquare);
            for (int y = 0; y < layer.layerSizeHeight; y++)
            {
                float xPos = halfTile;
                for (int x = 0; x < layer.layerSizeWidth; x++)
                {
                    // Row-major index, the same one GetGIDAt uses.
                    int tileIndex = x + (layer.layerSizeWidth * y);
                    int tileNumber = layer.tiles[tileIndex];

                    // Gid 0 marks an empty cell and gets no sprite.
                    if (tileNumber != 0)
                    {
                        // Gid 1 maps to the first atlas element, so the atlas elements must be
                        // listed in gid order.
                        FAtlasElement element = spriteSheet.elements[tileNumber - 1];
                        if (element == null)
                        {
                            throw new Exception("whoops");
                        }

                        // The element name doubles as the tile number that the lift checks below
                        // compare against.
                        FSprite sprite = new FSprite(element.name);
						
						
	                    // The grid is rotated here: the row index y drives sprite.x, and column x
	                    // counts down from the top, e.g. 20 columns of 16 units put x=0, y=0 at
	                    // (8, 312).
	                    if (_isLandscape)
	                    {
	                        sprite.x = halfTile + (y * _tileSizeHeight);
	                        sprite.y = halfTile + ((layer.layerSizeWidth - 1) * tileSizeSquare) - (x * _tileSizeWidth);
	
	                        //First level lift
	                        string[] liftTiles = new string[] {"20", "24", "28", "32"};
	                        // Each of these four-name groups swaps the tile for a Door_ sprite
	                        // pushed against one edge of its cell instead of being centred; the
	                        // same edge shifts apply to the rotated axes.
	                        if (liftTiles.Contains(element.name))
	                        {
	                            sprite = new FSprite(string.Format("Door_{0}", element.name));
	                            sprite.x = (y * _tileSizeHeight) + (sprite.height / 2);
	                            sprite.y = halfTile + ((layer.layerSizeWidth - 1) * tileSizeSquare) - (x * _tileSizeWidth);
	                        }
	
	                        //Second level lift
	                        liftTiles = new string[] {"22", "26", "30", "34"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            sprite = new FSprite(string.Format("Door_{0}", element.name));
	                            sprite.x = halfTile + (y * _tileSizeHeight) + halfTile - (sprite.height / 2);
	                            sprite.y = halfTile + ((layer.layerSizeWidth - 1) * tileSizeSquare) - (x * _tileSizeWidth);
	                        }
	
	                        //Left and right level lift
	                        liftTiles = new string[] {"23", "27", "31", "35"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            sprite = new FSprite(string.Format("Door_{0}", element.name));
	                            sprite.x = halfTile + (y * _tileSizeHeight);
	                            sprite.y = halfTile + ((layer.layerSizeWidth - 1) * tileSizeSquare) - (x * _tileSizeWidth) + halfTile - (sprite.width / 2);
	                        }
	
	                        //Left and right level lift
	                        liftTiles = new string[] {"21", "25", "29", "33"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            sprite = new FSprite(string.Format("Door_{0}", element.name));
	                            sprite.x = halfTile + (y * _tileSizeHeight);
	                            sprite.y = halfTile + ((layer.layerSizeWidth - 1) * tileSizeSquare) - (x * _tileSizeWidth) - halfTile + (sprite.width / 2);
	                        }
							
	                        // The mirror and quarter turn make the art match the rotated grid, and
	                        // they apply to door sprites as well.
	                        sprite.scaleX = -1;
	                        sprite.rotation = -90;
	                    }
	                    else
	                    {
	                        // Portrait mode places each sprite at its cell centre.
	                        sprite.x = xPos;
	                        sprite.y = yPos;
							
	                        //First level lift
	                        string[] liftTiles = new string[] {"20", "24", "28", "32"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            string elementName = playerCharacter == 1 ? element.name : "36";
	
	                            sprite = new FSprite(string.Format("Door_{0}", elementName));
	                            sprite.x = xPos;
	                            // Aligns the door with the top edge of its cell, e.g. tile 16 and
	                            // door height 6 give yPos + 8 - 3.
	                            sprite.y = yPos + halfTile - (sprite.height / 2);
	
	                        }
	
	                        //Second level lift
	                        liftTiles = new string[] {"22", "26", "30", "34"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            string elementName = playerCharacter == 1 ? element.name : "38";
	
	                            sprite = new FSprite(string.Format("Door_{0}", elementName));
	                            sprite.x = xPos;
	                            // Aligns the door with the bottom edge of its cell.
	                            sprite.y = yPos - halfTile + (sprite.height / 2);
	                        }
	
	                        //Left and right level lift
	                        liftTiles = new string[] {"23", "27", "31", "35"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            string elementName = playerCharacter == 1 ? element.name : "39";
	
	                            sprite = new FSprite(string.Format("Door_{0}", elementName));
	                            // Aligns the door with the left edge of its cell.
	                            sprite.x = xPos - halfTile + (sprite.width / 2);
	                            sprite.y = yPos;
								
	                        }
	
	                        //Left and right level lift
	                        liftTiles = new string[] {"21", "25", "29", "33"};
	                        if (liftTiles.Contains(element.name))
	                        {
	                            string elementName = playerCharacter == 1 ? element.name : "37";
	
	                            sprite = new FSprite(string.Format("Door_{0}", elementName));
	                            // Aligns the door with the right edge of its cell.
	                            sprite.x = xPos + halfTile - (sprite.width / 2);
	                            sprite.y = yPos;
	                        }
	                    }
	
	                    // The layer index sets the sprite's sortZ, so later layers sort after
	                    // earlier ones.
	                    sprite.sortZ = layerIndex;
	                    AddChild(sprite);
                    }

                    xPos += tileSizeSquare;
                }

                yPos -= tileSizeSquare;
            }

            layerIndex++;
        }

        // Swapping the values after layout makes the size getters report the rotated grid; the
        // tile sizes are not swapped.
        if (_isLandscape)
        {
            int tmp = _mapSizeWidth;
            _mapSizeWidth = _mapSizeHeight;
            _mapSizeHeight = tmp;
        }
    }

    public float GetTileSizeWidth()
    {
        return _tileSizeWidth;
    }

    public float GetTileSizeHeight()
    {
        return _tileSizeHeight;
    }

    /// <summary>
    /// In landscape mode this returns the swapped value set at the end of the constructor.
    /// </summary>
    public int GetMapSizeWidth()
    {
        return _mapSizeWidth;
    }

    public int GetMapSizeHeight()
    {
        return _mapSizeHeight;
    }

    /// <summary>
    /// Linear search that returns the first layer with the name, or null if there is none.
    /// </summary>
    public TFTMXLayerInfo GetLayerByName(string name)
    {
        foreach (TFTMXLayerInfo layer in _layers)
        {
            if (layer.name == name)
            {
                return layer;
            }
        }

        return null;
    }

    /// <summary>
    /// Records the tileset image and, for each tile element, its custom properties under the global
    /// id.
    /// </summary>
    private void LoadTileset(XMLNode tilesetNode, TFTMXTilesetInfo tileset)
    {
        foreach (XMLNode childNode in tilesetNode.children)
        {
            if (childNode.tagName == "image")
            {
                // always pick only 1x files, even on @4x device
                tileset.sourceImage = childNode.attributes ["source"].Replace ("_scale4", string.Empty); 
            }
            else if (childNode.tagName == "tile")
            {
                // Global id is firstgid plus the local id, e.g. firstgid 1 and id 5 give 6.
                int tileGID = tileset.firstgid + int.Parse(childNode.attributes["id"]);

                List<KeyValuePair<string, string>> propertyList = new List<KeyValuePair<string, string>>();
                // Dictionary.Add throws on a duplicate gid, e.g. when the same tile is listed
                // twice or two tilesets overlap.
                _tileProperties.Add(tileGID, propertyList);

                foreach (XMLNode propertiesNode in childNode.children)
                {
                    if (propertiesNode.tagName == "properties")
                    {
                        foreach (XMLNode propertyNode in propertiesNode.children)
                        {
                            if (propertyNode.tagName == "property")
                            {
                                string name = propertyNode.attributes["name"];
                                string value = propertyNode.attributes["value"];

                                propertyList.Add(new KeyValuePair<string, string>(name, value));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each object becomes an ordered list: gid first, then the computed x and y, then its custom
    /// properties in file order.
    /// </summary>
    private void LoadObjectGroup(XMLNode objectGroupNode, TFTMXObjectGroup objectGroup)
    {
        foreach (XMLNode childNode in objectGroupNode.children)
        {
            if (childNode.tagName == "object")
            {
                List<KeyValuePair<string, string>> attributeList = new List<KeyValuePair<string, string>>();
                attributeList.Add(new KeyValuePair<string, string>("gid", childNode.attributes["gid"]));

                if (_isLandscape)
                {
                    float tmpX = float.Parse(childNode.attributes["x"]) * _scale;
                    float tmpY = float.Parse(childNode.attributes["y"]) * _scale;
					
                    string type = string.Empty;
                    // The Name property of the object's tile picks the placement rule below; if
                    // there are several, the last one wins.
                    var properties = GetPropertiesForGID(int.Parse(childNode.attributes["gid"]));
                    if (properties != null)
                    {
                        foreach (KeyValuePair<string, string> keyValue in properties)
                        {
                            if (keyValue.Key == "Name")
                            {
                                type = keyValue.Value;
                            }
                        }
                    }
					
					
	                //Fixing the tiled positioning of objects, 
	                float gridX = tmpX / _tileSizeWidth;
	                // Positions are taken in tile units here, so the fractional part is the offset
	                // within a cell.
	                float gridY = tmpY / _tileSizeHeight;
					
	                float offset = 0;
					
	                //Handle rotation of wall lights by switch
	                if (type == "Common_27_SwitchRoundRedOn" || type == "Common_23_SwitchRoundBlueOn" || type == "Common_25_SwitchRoundGreenOn")
	                {
	                    // The fraction is taken from the invariant string form; a whole number has
	                    // no second part and leaves the offset at 0.
	                    string[] lightRotationedScaledPosition = gridY.ToString(CultureInfo.InvariantCulture).Split(new char[] {'.'});
	                    if (lightRotationedScaledPosition.Length > 1)
	                    {
	                        // E.g. gridY 3.25 with tile 16 gives an offset of -4; with gridX 5 the
	                        // result is tmpX = 2 * 16 = 32 and tmpY = 6 * 16 + 4 = 100.
	                        offset = (-1 * float.Parse(string.Format("0.{0}", lightRotationedScaledPosition[1]), CultureInfo.InvariantCulture)) * _tileSizeHeight;
	                    }
	
	                    tmpX = ((int)(gridY - 1)) * _tileSizeWidth;
	                    tmpY = (((int)gridX + 1) * _tileSizeHeight);
	                    tmpY -= offset;
	                }
	                else if (type == "Common_01_MouseDown" || type == "Common_02_CatDown" || type == "Common_03_CatLeft" || type == "Common_04_CatRight" || type == "Common_05_CatUp")
	                {
	                    string[] characterRotationedScaledPosition = gridY.ToString(CultureInfo.InvariantCulture).Split(new char[] {'.'});
	                    if (characterRotationedScaledPosition.Length > 1)
	                    {
	                        // E.g. gridY 3.25 with tile 16 gives row 3 and an offset of 0.75 * 16
	                        // = 12; with gridX 5 the result is tmpX = 48 and tmpY = 96 - 12 = 84.
	                        var row = int.Parse(characterRotationedScaledPosition[0]);
	                        offset = (1 - float.Parse(string.Format("0.{0}", characterRotationedScaledPosition[1]), CultureInfo.InvariantCulture)) * _tileSizeHeight;
	                        gridY = row;
	                    }
	
	                    tmpX = (gridY * _tileSizeWidth);
	                    tmpY = ((gridX + 1) * _tileSizeHeight);
	                    tmpY -= offset;
	                }
	                else
	                {
	                    // Other objects swap axes and shift one tile, e.g. x 80 and y 48 with tile
	                    // 16 give tmpX 32 and tmpY 96.
	                    float originalTmpX = tmpX;
	                    tmpX = tmpY;
	                    tmpY = originalTmpX;
	
	                    tmpX -= _tileSizeWidth;
	                    tmpY += _tileSizeHeight;
	                }
	
	                attributeList.Add(new KeyValuePair<string, string>("x", tmpX.ToString()));
	                attributeList.Add(new KeyValuePair<string, string>("y", tmpY.ToString()));
                }
                else
                {
                    // Portrait mode keeps the TMX coordinates and only scales them.
                    attributeList.Add(new KeyValuePair<string, string>("x", (float.Parse(childNode.attributes["x"]) * _scale).ToString()));
                    attributeList.Add(new KeyValuePair<string, string>("y", (float.Parse(childNode.attributes["y"]) * _scale).ToString()));
                }

                foreach (XMLNode propertiesNode in childNode.children)
                {
                    // Property elements under any child are collected, so a custom property named
                    // x ends up as a second entry after the computed one.
                    foreach (XMLNode propertyNode in propertiesNode.children)
                    {
                        if (propertyNode.tagName == "property")
                        {
                            string name = propertyNode.attributes["name"];
                            string value = propertyNode.attributes["value"];

                            attributeList.Add(new KeyValuePair<string, string>(name, value));
                        }
                    }
                }

                objectGroup.objects.Add(attributeList);
            }
        }
    }

    /// <summary>
    /// Only tile elements under data are read, one gid each, so layout expects width times height
    /// of them.
    /// </summary>
    private void LoadLayer(XMLNode layerNode, TFTMXLayerInfo layer)
    {
        foreach (XMLNode childNode in layerNode.children)
        {
            if (childNode.tagName == "data")
            {
                foreach (XMLNode tileNode in childNode.children)
                {
                    if (tileNode.tagName == "tile")
                    {
                        layer.tiles.Add(int.Parse(tileNode.attributes["gid"]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored list itself, or null when the gid had no tile entry in any tileset.
    /// </summary>
    public List<KeyValuePair<string, string>> GetPropertiesForGID(int gid)
    {
        if (_tileProperties.ContainsKey(gid))
        {
            return _tileProperties[gid];
        }

        return null;
    }

    /// <summary>
    /// Returns the first object group with the name, or null if none matches.
    /// </summary>
    public TFTMXObjectGroup GetObjectsByName(string name)
    {
        foreach (TFTMXObjectGroup group in _objectGroups)
        {
            if (group.groupName == name)
            {
                return group;
            }
        }

        return null;
    }
}

/// <summary>
/// Tileset attributes as read from the TMX file; sizes are unscaled and sourceImage has "_scale4"
/// removed.
/// </summary>
public class TFTMXTilesetInfo
{
    public string name;
    public int firstgid;
    public int spacing;
    public int margin;
    public float tileSizeWidth;		//Size Of The Tile	(Given by Bitmap)
    public float tileSizeHeight;	//Size Of The Tile	(Given by Bitmap)
    public string sourceImage;
}

/// <summary>
/// One tile layer: its gids row by row, 0 for an empty cell.
/// </summary>
public class TFTMXLayerInfo
{
    public string name;
    public int layerSizeWidth;
    public int layerSizeHeight;
    public bool visible;
    /// <summary>
    /// Stored on the 0..255 scale computed in the map constructor.
    /// </summary>
    public float opacity;
    public List<int> tiles = new List<int>();

    public int GetGIDAt(int x, int y)
    {
        // Row-major lookup with no bounds check, so coordinates outside the layer throw or read
        // another row.
        return tiles[x + (layerSizeWidth * y)];
    }
}

/// <summary>
/// One object group: each object is its list of gid, x, y and custom properties.
/// </summary>
public class TFTMXObjectGroup
{
    public string groupName;
    public List<List<KeyValuePair<string, string>>> objects = new List<List<KeyValuePair<string, string>>>();
}
