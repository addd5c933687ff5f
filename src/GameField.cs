/*
 * Keeps a 3×3 grid of background tiles around the player so there are tiles on every side.
 * setupFields instantiates nine tiles on Start, sizes each to the camera view and lays them out
 * with row 0 on top and column 0 on the left; fields holds the tiles and rects their world bounds,
 * kept in step by updateRects. changePositionPlayer finds which tile holds a position and passes
 * its grid index to centerFieldWithPosition, which moves the far tiles to the opposite side,
 * reindexes the grid so that tile becomes the center, and raises fieldDidMove. The other methods
 * index the grid, so they need Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using GameUtils;

public class GameField : MonoBehaviour
{

    /// <summary>
    /// Centered on the middle tile and 1.5 times its size, so a 10×6 tile gives bounds of 15×9; it
    /// reads rects, so it reflects the layout as of the last bounds refresh.
    /// </summary>
    public Bounds fieldBounds
    {
        get { 
            return new Bounds(rects[1][1].center, new Vector3(1.5f * rects[1][1].size.x, 1.5f * rects[1][1].size.y));
        }
    }

    /// <summary>
    /// Raised after each recentering; not raised when the position is already the center tile or
    /// lies outside all tiles.
    /// </summary>
    public GameFieldDelegate fieldDidMove;

    public GameObject bgPrefab;

    /// <summary>
    /// Indexed [row][column]; row 0 is the top (+y) and column 0 the left (-x).
    /// </summary>
    private List<List<Background>> fields = new List<List<Background>>();
    /// <summary>
    /// World bounds of the tile at the same index, refreshed from the renderers whenever tiles move
    /// or are reindexed.
    /// </summary>
    private List<List<Bounds>> rects = new List<List<Bounds>>();

    // Start is called before the first frame update
    void Start()
    {
        setupFields();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Scans all nine rects; if tiles sharing an edge both contain pos, the last match in row-major
    /// order wins, and a position outside every tile changes nothing.
    /// </summary>
    public void changePositionPlayer(Vector3 pos)
    {
        Vector2 currentField = new Vector2(-1,-1);
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                if (rects[r][c].Contains(pos))
                {
                    // The grid index is packed into a Vector2 with x as row and y as column, the
                    // convention centerFieldWithPosition reads.
                    currentField.x = r;
                    currentField.y = c;
                }
            }
        }

        if (currentField.x >= 0 && currentField.y >= 0) {
            centerFieldWithPosition(currentField);
        }
    }

    public void centerFieldWithPosition(Vector2 pos) {
        // The center tile needs no change, so this returns before fieldDidMove fires.
        if (pos.x == 1f && pos.y == 1f) {
            return;
        }

        // Captured before any reindexing, since the branches below overwrite fields and rects at
        // these indices.
        Background currentBg = fields[(int)pos.x][(int)pos.y];
        Bounds currentBgBounds = rects[(int)pos.x][(int)pos.y];
        int row = (int)pos.x;
        int col = (int)pos.y;

        // Top or bottom middle: the opposite row is moved past the current row and the rows are
        // rotated so the current row lands in the middle.
        if (col == 1) {
            // For row 0 the far row is 2 and k is +1, placing it one tile height above the top
            // row; for row 2 the far row is 0 and k is -1, placing it below the bottom row.
            int nextRow = 2 - row;
            float k = row > 1 ? -1 : 1;
            for (int i = 0; i < 3; i++) {
                Vector3 pos2 = fields[row][i].transform.localPosition;
                pos2.y += k * currentBgBounds.size.y;
                fields[nextRow][i].transform.localPosition = pos2;
                // Bounds are refreshed as each tile moves; the rotation below calls updateRects
                // again after reindexing.
                rects[nextRow][i] = fields[nextRow][i].spriteRenderer.bounds;
            }

            // After row 0 the moved row sits above the top row, so moveDownRowUp rotates it into
            // index 0; after row 2 moveUpRowDown rotates the old top row into index 2.
            if (row < 1) {
                moveDownRowUp();
            } else {
                moveUpRowDown();
            }
        } else if (row == 1) {
            int nextCol = 2 - col;
            float k = col > 1 ? 1 : -1;
            for (int i = 0; i < 3; i++) {
                Vector3 pos2 = fields[i][col].transform.localPosition;
                pos2.x += k * currentBgBounds.size.x;
                fields[i][nextCol].transform.localPosition = pos2;
                rects[i][nextCol] = fields[i][nextCol].spriteRenderer.bounds;
            }
            if (col < 1) {
                moveRightColLeft();
            } else {
                moveLeftColRight();
            }
        } else {
            // Corner: five tiles in the far row and column are moved, three tiles change index
            // without moving, and the corner tile becomes the center.
            List<Background> fromFields = new List<Background>();
            List<Vector2> toFields = new List<Vector2>();
            List<Vector2> toCenterField = new List<Vector2>();
            List<Background> centerField = new List<Background>();

            // For the top-left corner the bottom row and right column become the new left column
            // and top row, while the old top-middle, middle-left and center tiles take the
            // middle-right, bottom-middle and bottom-right slots.
            if (pos.x == 0f && pos.y == 0f) {
                fromFields = new List<Background>() { 
                    fields[2][0], fields[2][1], fields[2][2],
                    fields[1][2], fields[0][2],
                };
                centerField = new List<Background>() {
                    fields[0][1], fields[1][0], fields[1][1]
                };
                toCenterField = new List<Vector2>() {
                    new Vector2(1,2), new Vector2(2,1), new Vector2(2,2) 
                };
                toFields = new List<Vector2>() { 
                    new Vector2(2,0), new Vector2(1,0), new Vector2(0,0),
                    new Vector2(0,1), new Vector2(0,2) 
                };
            } else if (pos.x == 0f && pos.y == 2f) {
                centerField = new List<Background>() {
                    fields[0][1], fields[1][1], fields[1][2]
                };
                toCenterField = new List<Vector2>() {
                    new Vector2(1,0), new Vector2(2,0), new Vector2(2,1)
                };
                fromFields = new List<Background>() { 
                    fields[0][0], fields[1][0], fields[2][0],
                    fields[2][1], fields[2][2] 
                };
                toFields = new List<Vector2>() { 
                    new Vector2(0,0), new Vector2(0,1), new Vector2(0,2),
                    new Vector2(1,2), new Vector2(2,2) 
                };
            } else if (pos.x == 2f && pos.y == 0f) {
                centerField = new List<Background>() {
                    fields[1][0], fields[1][1], fields[2][1]
                };
                toCenterField = new List<Vector2>() { 
                    new Vector2(0,1), new Vector2(0,2), new Vector2(1,2)
                };
                fromFields = new List<Background>() { 
                    fields[0][0], fields[0][1], fields[0][2],
                    fields[1][2], fields[2][2] 
                };
                toFields = new List<Vector2>() { 
                    new Vector2(0,0), new Vector2(1,0), new Vector2(2,0),
                    new Vector2(2,1), new Vector2(2,2) 
                };
            } else if (pos.x == 2f && pos.y == 2f) {
                centerField = new List<Background>() {
                    fields[1][1], fields[1][2], fields[2][1]
                };
                toCenterField = new List<Vector2>() {
                    new Vector2(0,0), new Vector2(0,1), new Vector2(1,0)
                };
                fromFields = new List<Background>() { 
                    fields[0][0], fields[1][0], fields[2][0],
                    fields[0][1], fields[0][2] 
                };
                toFields = new List<Vector2>() { 
                    new Vector2(2,2), new Vector2(2,1), new Vector2(2,0),
                    new Vector2(1,2), new Vector2(0,2) 
                };
            }

            // Every tile reference was read into the lists above before this loop writes into
            // fields, so overwriting slots here loses none of them.
            for (int i = 0; i < fromFields.Count; i++) {
                var bg = fromFields[i];
                var pos2 = toFields[i];
                // Offsets from the new center follow the layout rule: column 0 is one width left,
                // column 2 one width right, row 0 one height up, row 2 one height down; e.g.
                // target (0,2) lands one width right and one height above currentBg.
                float k = pos2.y < 1 ? -1 : pos2.y == 1 ? 0 : 1;
                float m = pos2.x < 1 ? 1 : pos2.x == 1 ? 0 : -1;
                Vector3 pos3 = currentBg.transform.localPosition;
                pos3.x += currentBgBounds.size.x * k;
                pos3.y += currentBgBounds.size.y * m;
                bg.transform.localPosition = pos3;
                fields[(int)pos2.x][(int)pos2.y] = bg;
            }

            // These tiles already sit next to the new center, so only their indices change, not
            // their positions.
            for (int i = 0; i < centerField.Count; i++) {
                var toPos = toCenterField[i];
                fields[(int)toPos.x][(int)toPos.y] = centerField[i];
            }

            fields[1][1] = currentBg;
            // Names and bounds are rebuilt for all nine slots here, since this branch did not
            // update rects while moving tiles.
            updateRects();
        }

        if (fieldDidMove != null) {
            fieldDidMove();
        }
    }

    /// <summary>
    /// Picks one listed color uniformly; Random.Range with ints excludes the upper bound, so the
    /// index runs from 0 to list.Count − 1.
    /// </summary>
    Color randomColor() {
        var list = new List<Color>() { 
            Utils.hexToColor("#FFFFFF"),
            Utils.hexToColor("#F78686"),
            Utils.hexToColor("#F79A86"),
            Utils.hexToColor("#F7A886"),
            Utils.hexToColor("#F7C386"),
            Utils.hexToColor("#F7DE86"),
            Utils.hexToColor("#F5F786"),
            Utils.hexToColor("#C5F786"),
            Utils.hexToColor("#88F786"),
            Utils.hexToColor("#86F7B3"),
            Utils.hexToColor("#86F7DC"),
            Utils.hexToColor("#86F0F7"),
            Utils.hexToColor("#86D5F7"),
            Utils.hexToColor("#86C1F7"),
            Utils.hexToColor("#86A5F7"),
            Utils.hexToColor("#868AF7"),
            Utils.hexToColor("#9C86F7"),
            Utils.hexToColor("#B886F7"),
            Utils.hexToColor("#CC86F7"),
            Utils.hexToColor("#EE86F7"),
            Utils.hexToColor("#F786EC"),
            Utils.hexToColor("#F786B5"),
            Utils.hexToColor("#838383"),
        };

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Restores the starting layout around the local origin with one shared random color for all
    /// nine tiles, using the same offset rule as setupFields, then rebuilds names and rects.
    /// </summary>
    public void reset() {
        var color = randomColor();
        for (int r = 0; r < 3; r++) {
            for (int c = 0; c < 3; c++) {
                fields[r][c].name = r + "," + c;
                fields[r][c].spriteRenderer.color = color;

                float k = c == 1 ? 0.0f : (c < 1 ? -1.0f : 1.0f);
                float m = r == 1 ? 0.0f : (r < 1 ? 1.0f : -1.0f);
                var pos2 = Vector3.zero;
                pos2.x += fields[r][c].spriteRenderer.bounds.size.x * k;
                pos2.y += fields[r][c].spriteRenderer.bounds.size.y * m;
                fields[r][c].transform.localPosition = pos2;
            }
        }
        updateRects();
    }

    /// <summary>
    /// Rotates columns right by one: column 2 is saved, columns 1 and 0 shift to 2 and 1, and the
    /// saved column becomes column 0. Only references change, so tiles must already be placed where
    /// their new index implies.
    /// </summary>
    void moveRightColLeft() {
        int col = 2;
        List<Background> currentCol = new List<Background>();
        for (int i = 0; i < 3; i++) {
            currentCol.Add(fields[i][col]);
        }

        // Copying from column 1 down to 0 moves each tile before its slot is overwritten; the
        // reverse order would duplicate one tile.
        for (int i = 0; i < 3; i++) {
            col = 1;
            while (col >= 0) {
                fields[i][col+1] = fields[i][col];
                col--;
            }
        }

        col = 0;
        for (int i = 0; i < 3; i++) {
            fields[i][col] = currentCol[i];
        }

        updateRects();
    }

    /// <summary>
    /// Rotates columns left by one: column 0 is saved, columns 1 and 2 shift down one index, copied
    /// low to high for the same reason, and the saved column lands in column 2.
    /// </summary>
    void moveLeftColRight() {
        int col = 0;
        List<Background> currentCol = new List<Background>();
        for (int i = 0; i < 3; i++) {
            currentCol.Add(fields[i][col]);
        }
        for (int i = 0; i < 3; i++) {
            col = 1;
            while (col < 3) {
                fields[i][col-1] = fields[i][col];
                col++;
            }
        }

        col = 2;
        for (int i = 0; i < 3; i++) {
            fields[i][col] = currentCol[i];
        }

        updateRects();
    }

    /// <summary>
    /// Rotates rows up by one: row 0 is saved, rows 1 and 2 move up one index, and the saved row
    /// goes to row 2; updateRects rewrites the names set here anyway.
    /// </summary>
    void moveUpRowDown() {
        int row = 0;
        List<Background> currentRow = new List<Background>();
        for (int i = 0; i < 3; i++) {
            currentRow.Add(fields[row][i]);
        }

        row = 1;
        while(row < 3) 
        {
            for (int i = 0; i < 3; i++) {
                fields[row-1][i] = fields[row][i];
                fields[row-1][i].name = (row-1) + "," + i;
            }
            row++;
        }

        row = 2;
        for (int i = 0; i < 3; i++) {
            fields[row][i] = currentRow[i];
            fields[row][i].name = row + "," + i;
        }

        updateRects();
    }

    /// <summary>
    /// Rotates rows down by one: row 2 is saved, rows 1 then 0 are copied down one index, and the
    /// saved row becomes row 0.
    /// </summary>
    void moveDownRowUp() {
        int row = 2;
        List<Background> currentRow = new List<Background>();
        for (int i = 0; i < 3; i++) {
            currentRow.Add(fields[row][i]);
        }

        row = 1;
        while(row >= 0) 
        {
            for (int i = 0; i < 3; i++) {
                fields[row+1][i] = fields[row][i];
            }
            row--;
        }

        row = 0;
        for (int i = 0; i < 3; i++) {
            fields[row][i] = currentRow[i];
        }

        updateRects();
    }

    /// <summary>
    /// Renames each tile after its current index and stores its renderer bounds, so names and rects
    /// match fields after any reindex.
    /// </summary>
    void updateRects() {
        for (var i = 0; i < 3; i ++) {
            for (var j = 0; j < 3; j++) {
                fields[i][j].name = i + "," + j;
                rects[i][j] = fields[i][j].spriteRenderer.bounds;
            }
        }
    }

    /// <summary>
    /// Must run before the other methods, which index fields and rects by [row][col] and would
    /// throw on empty lists.
    /// </summary>
    void setupFields() {
        for(int r = 0; r < 3; r++) {
            fields.Add(new List<Background>());
            rects.Add(new List<Bounds>());
            for (int c = 0; c < 3; c++) {
                // Each tile is parented under this object, so the localPosition offsets below are
                // relative to it.
                fields[r].Add(Instantiate(bgPrefab, transform).GetComponent<Background>());
                // Scaled to fill the main camera view before bounds are read, so each tile is one
                // screen in size.
                Utils.resizeSpriteToCameraRect(fields[r][c].gameObject, Camera.main);
                fields[r][c].name = r + "," + c;

                // Offsets in tile sizes: with 10×6 tiles, (0,0) sits at (-10, 6), (1,1) at the
                // origin and (2,1) at (0, -6).
                float k = c == 1 ? 0.0f : (c < 1 ? -1.0f : 1.0f);
                float m = r == 1 ? 0.0f : (r < 1 ? 1.0f : -1.0f);
                var pos = Vector3.zero;
                pos.x += fields[r][c].spriteRenderer.bounds.size.x * k;
                pos.y += fields[r][c].spriteRenderer.bounds.size.y * m;
                fields[r][c].transform.localPosition = pos;

                rects[r].Add(fields[r][c].spriteRenderer.bounds);
            }
        }
    }
}
