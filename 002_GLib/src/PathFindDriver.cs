/*
 * Turns a scene into a grid of square cells on the XZ plane and searches it for paths that move in
 * four directions. PathFindGridScanner lays out the cell rectangles and collects obstacles from
 * colliders as three kinds of data: inset rectangles, circles and cell indices hit by raycasts.
 * PathFindData.Init copies those cells into linked nodes in the same index order and marks blocked
 * nodes from all three lists, so the scanner's Init must run first. PathFindFinder runs a capped
 * greedy best-first search on that data. CalObstacleGrid and RemoveObstacle together let one
 * object's cells be found and later cleared.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Init fills the scanner. Cell index 0 is the cell at the highest x and z corner, and indices rise
/// first towards lower x, then towards lower z, as _MakeBaseGrid builds them.
/// </summary>
public class PathFindGridScanner
{
    //Row and Col
    private int m_iGridSizeX = -1;
    /// <summary>
    /// Both sizes stay -1 until a grid is built. PathFindData.Init reads them and logs when either
    /// is negative.
    /// </summary>
    private int m_iGridSizeY = -1;
    //All the grid rect
    private List<Rect> m_arRectList = new List<Rect>();

    //Save obstacle
    public List<Rect> m_arObstacleList = new List<Rect>();
    /// <summary>
    /// Each entry packs a circle from a sphere or capsule collider: x and z are the world centre,
    /// and y holds the radius scaled by the largest local scale axis, not a height. Nothing here
    /// clears this list, so repeated scans add to it.
    /// </summary>
    public List<Vector3> m_arSphereObstacleList = new List<Vector3>();
    /// <summary>
    /// Cell indices in the same order as m_arRectList, marked by raycasting box colliders. Like the
    /// sphere list, it is only appended to.
    /// </summary>
    public List<int> m_arObstacleIndex = new List<int>();

    public int SizeX
    {
        get
        {
            return m_iGridSizeX;
        }
    }

    public int SizeY
    {
        get
        {
            return m_iGridSizeY;
        }
    }

    public int Size
    {
        get
        {
            return m_arRectList.Count;
        }
    }

    //Range -10 ~ 10
    public Rect Index(int index)
    {
        return m_arRectList[index];
    }

    /// <summary>
    /// Builds the cells from the vertices of a child named BaseGrid instead of a fixed rectangle.
    /// It leaves the grid untouched if that child or its MeshFilter is absent.
    /// </summary>
    private void _ScanBaseGrid(GameObject gameObj)
    { 
        //Some preparation for base grid
        Transform baseGrid = gameObj.transform.Find("BaseGrid");
        if (baseGrid == null)
        {
            return;
        }

        MeshFilter meshFilter = baseGrid.gameObject.GetComponent("MeshFilter") as MeshFilter;
        if (meshFilter == null)
        {
            return;
        }

        m_iGridSizeX = -1;
        m_iGridSizeY = -1;
        m_arRectList.Clear();

        //Count grid size
        m_iGridSizeX = meshFilter.mesh.vertexCount;
        // The first vertex after vertex 0 with the same x starts the second vertex row, so i is
        // the number of vertices per row and the cell count is one less. For an 11 by 11 vertex
        // mesh, vertex 11 matches, giving SizeX 10 and SizeY 121 / 11 - 1 = 10. With no match,
        // SizeX stays at the vertex count.
        for (int i = 1; i < meshFilter.mesh.vertexCount; i++)
        {
            if (meshFilter.mesh.vertices[0].x == meshFilter.mesh.vertices[i].x)
            {
                m_iGridSizeX = i - 1;
                break;
            }
        }
        m_iGridSizeY = meshFilter.mesh.vertexCount / (m_iGridSizeX + 1) - 1;

        //Generate all node
        float scaleX = baseGrid.localScale.x;
        float scaleZ = baseGrid.localScale.z;
        for (int i = 0; i < m_iGridSizeY; ++i)
        {
            for (int j = 0; j < m_iGridSizeX; ++j)
            {
                // The stride is SizeX + 1 because a row has one more vertex than cells. index + 1
                // is the next vertex in the row and index + SizeX + 1 the one in the next row.
                int index = i * (m_iGridSizeX + 1) + j;
                float width = meshFilter.mesh.vertices[index].x - meshFilter.mesh.vertices[index + 1].x;
                float height = meshFilter.mesh.vertices[index].z - meshFilter.mesh.vertices[index + (m_iGridSizeX + 1)].z;
                // The origin is the neighbouring vertex, so width and height come out positive
                // only where x and z decrease along the vertex order. Each value is scaled by the
                // child's local scale and offset by its local position.
                m_arRectList.Add(new Rect(meshFilter.mesh.vertices[index + 1].x * scaleX + baseGrid.localPosition.x,
                                        meshFilter.mesh.vertices[index + (m_iGridSizeX + 1)].z * scaleZ + baseGrid.localPosition.z,
                                        width * scaleX, height * scaleZ));
            }
        }
    }

    /// <summary>
    /// Turns each child of a child named Obstacles into an axis-aligned rectangle from its
    /// BoxCollider size, local position and local scale. Rotation and the collider centre are not
    /// used.
    /// </summary>
    private void _ScanObstacle(GameObject gameObj)
    {
        Transform obstaclesTrans = gameObj.transform.Find("Obstacles");
        if (obstaclesTrans == null)
        {
            return;
        }

        m_arObstacleList.Clear();

        for (int i = 0; i < obstaclesTrans.childCount; ++i)
        {
            Transform childTrans = obstaclesTrans.GetChild(i);
            if (childTrans == null)
            {
                continue;
            }

            BoxCollider boxCollider = childTrans.gameObject.GetComponent<BoxCollider>();
            float scaleX = childTrans.localScale.x;
            float scaleZ = childTrans.localScale.z;

            // The rect is inset by 0.1 on each side, and its y is the high z edge, because
            // PathFindData.Init reads y as the top and y - height as the bottom. A 2 by 2 box at
            // local (0, 0) gives x -0.9, y 0.9 and a width and height of 1.8.
            Rect obstacleRect = new Rect(childTrans.localPosition.x - boxCollider.size.x * scaleX / 2 + 0.1f,
                                        childTrans.localPosition.z + boxCollider.size.z * scaleZ / 2 - 0.1f,
                                        boxCollider.size.x * scaleX - 0.2f, boxCollider.size.z * scaleZ - 0.2f);
            m_arObstacleList.Add(obstacleRect);
        }
    }

    /// <summary>
    /// Scans every direct child of a scene object found by name. Box colliders are turned into cell
    /// indices by raycasts, and sphere and capsule colliders become circles. The rectangle list is
    /// cleared but not refilled here, so in Init the rectangles come only from _ScanObstacle, which
    /// runs after it.
    /// </summary>
    private void _ScanObstacleInGameObject(string gameObjName)
    {
        GameObject obj = GameObject.Find(gameObjName);
        if (obj == null)
        {
            return;
        }

        m_arObstacleList.Clear();

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            Transform trans = obj.transform.GetChild(i);
            if (trans == null)
            {
                continue;
            }

            BoxCollider boxCollider = trans.gameObject.GetComponent<BoxCollider>();
            if (boxCollider != null && boxCollider.size != Vector3.zero)
            {
                float scaleX = trans.localScale.x;
                float scaleY = trans.localScale.y;
                float scaleZ = trans.localScale.z;
                // Cell size is read from cell 0, so every cell is taken to be that size and the
                // grid must already exist.
                float gridWidth = m_arRectList[0].width;
                float gridHeight = m_arRectList[0].height;
                
                //Get aabb size;
                float maxSize;
                // The largest scaled half-extent is used as the half-width in both x and z for the
                // window of cells to test.
                maxSize = boxCollider.extents.x * scaleX;
                if (boxCollider.extents.y * scaleY > maxSize)
                {
                    maxSize = boxCollider.extents.y * scaleY;
                }
                if (boxCollider.extents.z * scaleZ > maxSize)
                {
                    maxSize = boxCollider.extents.z * scaleZ;
                }

                // The window counts cells upward from x = -10 and z = -10, the low corner Init
                // builds, padded by 3 cells each way. With cells 20 / 120 = 0.1667 wide, a box at
                // x 0.05 with maxSize 0.5 gives minX 57 - 3 = 54 and maxX 63 + 3 = 66. The loops
                // stop before maxX and maxY.
                int minX = (int)((10.0f + trans.position.x - maxSize) / gridWidth) - 3;
                int minY = (int)((10.0f + trans.position.z - maxSize) / gridHeight) - 3;
                int maxX = (int)((10.0f + trans.position.x + maxSize) / gridWidth) + 3;
                int maxY = (int)((10.0f + trans.position.z + maxSize) / gridHeight) + 3;
                for (int iy = minY; iy != maxY; ++iy)
                {
                    for (int ix = minX; ix != maxX; ++ix)
                    {
                        if (this._ObstacleRayTest(boxCollider, ix, iy))
                        {
                            // Window cells count up from the low corner while scanner indices
                            // count down from the high one, so the index is mirrored as Count - 1
                            // - (iy * SizeX + ix). On the 120 by 120 grid, ix 0, iy 0 at x -10, z
                            // -10 becomes 14399, the last index.
                            int index = m_arRectList.Count - (iy * m_iGridSizeX + ix + 1);
                            m_arObstacleIndex.Add(index);
                        }
                    }
                }
            }


            // Sphere and capsule colliders are both kept only as a circle. The radius is scaled by
            // the largest local scale axis, and the capsule's height is not used.
            SphereCollider sphereCollider = trans.gameObject.GetComponent<SphereCollider>();
            if (sphereCollider)
            {
                float scaleX = trans.localScale.x;
                if (trans.localScale.y > scaleX)
                {
                    scaleX = trans.localScale.y;
                }
                if (trans.localScale.z > scaleX)
                {
                    scaleX = trans.localScale.z;
                }
                // The y component carries the radius, which is how PathFindData.Init reads it.
                Vector3 pos = new Vector3(trans.position.x, sphereCollider.radius * scaleX, trans.position.z);
                m_arSphereObstacleList.Add(pos);
            }

            CapsuleCollider capsuleCollider = trans.gameObject.GetComponent<CapsuleCollider>();
            if (capsuleCollider)
            {
                float scaleX = trans.localScale.x;
                if (trans.localScale.y > scaleX)
                {
                    scaleX = trans.localScale.y;
                }
                if (trans.localScale.z > scaleX)
                {
                    scaleX = trans.localScale.z;
                }
                Vector3 pos = new Vector3(trans.position.x, capsuleCollider.radius * scaleX, trans.position.z);
                m_arSphereObstacleList.Add(pos);

            }

        }
    }

    /// <summary>
    /// Casts a downward ray of length 10 from y = 9 at four points of the cell counted from (-10,
    /// -10) and returns true on the first hit. Collider.Raycast tests only this box, so other
    /// colliders in the way do not count.
    /// </summary>
    private bool _ObstacleRayTest(BoxCollider box, int grid_x, int grid_y)
    {
        if (box == null)
        {
            return false;
        }
        float grid_w = m_arRectList[0].width;
        float grid_h = m_arRectList[0].height;

        for (int i = 0; i != 4; ++i)
        {
            // Pass 0 falls to the else branch and samples the centre. Passes 1 to 3 sample the
            // corners at +x, +x+z and +z. The corner at the cell origin is not sampled.
            Vector3 ray_pos = new Vector3(grid_x * grid_w - 10, 9, grid_y * grid_h - 10);
            if (i == 1)
            {
                ray_pos.x += grid_w;
            }
            else if (i == 2)
            {
                ray_pos.x += grid_w;
                ray_pos.z += grid_h;
            }
            else if (i == 3)
            {
                ray_pos.z += grid_h;
            }
            else
            {
                ray_pos.x += grid_w * 0.5f;
                ray_pos.z += grid_h * 0.5f;
            }

            RaycastHit hit;
            if (box.Raycast(new Ray(ray_pos, Vector3.down), out hit, 10.0f))
            {
                return true;
            }
        }
        return false;
    }

    //Mainly test
    private void _MakeBaseGrid(Rect rc, int rowSize, int colSize)
    {
        // Splits rc into rowSize by colSize equal cells, starting from the xMax, yMax corner and
        // moving towards lower x first, then lower y. With rc (-10, -10, 20, 20) and 120 cells a
        // side, cell 0 spans x 9.833 to 10, and cell 120 covers the same x one row lower in z.
        m_arRectList.Clear();
        for (int i = 0; i < colSize; ++i)
        {
            for (int j = 0; j < rowSize; ++j)
            {
                int index = i * (rowSize + 1) + j;
                float width = rc.width / rowSize;
                float height = rc.height / colSize;
                Rect rect = new Rect(rc.xMax - width * (j + 1),
                                        rc.yMax - height * (i + 1),
                                        width, height);
                m_arRectList.Add(rect);
            }
        }
        // SizeX is the number of cells along x in a row and SizeY the number of rows.
        m_iGridSizeX = rowSize;
        m_iGridSizeY = colSize;
    }


    /// <summary>
    /// Always builds the fixed 20 by 20 grid centred on the origin with 120 cells a side, then
    /// scans an object named Collider. A non-empty scanCameObjName is scanned the same way;
    /// otherwise the rectangles come from gameObj's Obstacles child. scanCameObjName must not be
    /// null, because its Length is read.
    /// </summary>
    public void Init(GameObject gameObj, string scanCameObjName)
    {
        _MakeBaseGrid(new Rect(-10, -10, 20, 20), 120, 120);
        _ScanObstacleInGameObject("Collider");
        if (scanCameObjName.Length > 0)
        {
            _ScanObstacleInGameObject(scanCameObjName);
        }
        else
        {
            _ScanObstacle(gameObj);
        }
    }

    /// <summary>
    /// Returns the scanner indices of the cells that obj's box collider covers, using the same
    /// window and raycast test as the scan but without storing them. A missing or destroyed obj
    /// gives null, and an object without a non-zero box gives an empty list.
    /// PathFindData.RemoveObstacle takes this list to clear the cells again.
    /// </summary>
    public List<int> CalObstacleGrid(GameObject obj)
    {
        if (!obj)
        {
            return null;
        }

        List<int> obstacle_grid = new List<int>();

        BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
        if (boxCollider && boxCollider.size != Vector3.zero)
        {
            float scaleX = obj.transform.localScale.x;
            float scaleY = obj.transform.localScale.y;
            float scaleZ = obj.transform.localScale.z;
            float gridWidth = m_arRectList[0].width;
            float gridHeight = m_arRectList[0].height;

            //Get aabb size;
            float maxSize;
            maxSize = boxCollider.extents.x * scaleX;
            if (boxCollider.extents.y * scaleY > maxSize)
            {
                maxSize = boxCollider.extents.y * scaleY;
            }
            if (boxCollider.extents.z * scaleZ > maxSize)
            {
                maxSize = boxCollider.extents.z * scaleZ;
            }

            int minX = (int)((10.0f + obj.transform.position.x - maxSize) / gridWidth) - 3;
            int minY = (int)((10.0f + obj.transform.position.z - maxSize) / gridHeight) - 3;
            int maxX = (int)((10.0f + obj.transform.position.x + maxSize) / gridWidth) + 3;
            int maxY = (int)((10.0f + obj.transform.position.z + maxSize) / gridHeight) + 3;
            for (int iy = minY; iy != maxY; ++iy)
            {
                for (int ix = minX; ix != maxX; ++ix)
                {
                    if (this._ObstacleRayTest(boxCollider, ix, iy))
                    {
                        int index = m_arRectList.Count - (iy * m_iGridSizeX + ix + 1);
                        obstacle_grid.Add(index);
                    }
                }
            }
        }


        return obstacle_grid;
    }

}

/// <summary>
/// One grid cell. Its index matches the scanner rect it was copied from.
/// </summary>
public class PathFindNode
{

    public int m_iIndexInList;


    /// <summary>
    /// Up to four orthogonal neighbours, filled by PathFindData.Init. Edge cells have fewer.
    /// </summary>
    public List<PathFindNode> m_arLinkNodeList;

    //is Obstacle or not
    public bool m_bIsObstacle;

    /// <summary>
    /// Cell area on the XZ plane, with Rect.y standing for z.
    /// </summary>
    public Rect m_Rect = new Rect(0, 0, 0, 0);
};

/// <summary>
/// Holds the nodes in scanner order. Row = index % SizeX counts down from the high x edge, and col
/// = index / SizeX counts down from the high z edge. Position lookups return -1 off the grid, and
/// RowCol turns any -1 into null, which callers treat as blocked or skip.
/// </summary>
public class PathFindData
{
    //Expand all the node
    private List<PathFindNode> m_arNodeList = new List<PathFindNode>();

    //Used to describe this map
    private Rect m_RECT = new Rect();

    /// <summary>
    /// Cell width and depth, taken from node (0, 0) in Init. Position lookups assume every cell
    /// matches them.
    /// </summary>
    private float m_NodePreSizeX;
    private float m_NodePreSizeZ;

    //Grid Size
    private int m_iSizeX = -1;
    private int m_iSizeY = -1;

    public int SizeX
    {
        get
        {
            return m_iSizeX;
        }
    }

    public int SizeY
    {
        get
        {
            return m_iSizeY;
        }
    }
    public int Size
    {
        get
        {
            return m_arNodeList.Count;
        }
    }
    /// <summary>
    /// Returns null for an index at or past Count.
    /// </summary>
    public PathFindNode Index(int index)
    {
        if (index >= this.m_arNodeList.Count)
        {
            return null;
        }
        else
        {
            return m_arNodeList[index];
        }
    }

    //row : x, col : y
    public int GetRow(int index)
    {
        if (index < 0 || index >= this.m_arNodeList.Count)
        {
            return -1;
        }
        return index % this.SizeX;
    }

    public int GetCol(int index)
    {
        if (index < 0 || index >= this.m_arNodeList.Count)
        {
            return -1;
        }
        return index / this.SizeX;
    }

    /// <summary>
    /// The inverse of GetRow and GetCol: row 3, col 2 on the 120-wide grid gives 243. Anything off
    /// the grid gives -1.
    /// </summary>
    public int GetIndexByRowCol(int row, int col)
    {
        if (row >= m_iSizeX || col >= m_iSizeY || row < 0 || col < 0)
        {
            return -1;
        }
        return m_iSizeX * col + row;
    }

    public PathFindNode RowCol(int row, int col)
    {
        int index = GetIndexByRowCol(row, col);
        if (index < 0)
        {
            return null;
        }
        return m_arNodeList[index];
    }

    public int GetRowByPositionX(float posX)
    {
        if (posX < m_RECT.xMin || posX > m_RECT.xMax)
        {
            return -1;
        }
        // Rows count down from the high x edge. With the default grid, posX = 9.9 gives (19.9 /
        // 0.167) = 119, so row 0. A position exactly on xMin gives SizeX - 1, the last row.
        return m_iSizeX - 1 - (int)((posX - m_RECT.xMin) / m_NodePreSizeX);
    }

    public int GetColByPositionZ(float posZ)
    {
        if (posZ < m_RECT.yMin || posZ > m_RECT.yMax)
        {
            return -1;
        }
        // Same rule as for x: z counts down from the high edge, so a point just below yMax lands
        // in col 0.
        return m_iSizeY - 1 - (int)((posZ - m_RECT.yMin) / m_NodePreSizeZ);
    }

    /// <summary>
    /// A position off the grid yields a null node and is reported as an obstacle.
    /// </summary>
    public bool CheckObstacle(Vector3 pos)
    {
        int x = GetRowByPositionX(pos.x);
        int z = GetColByPositionZ(pos.z);
        PathFindNode node = RowCol(x, z);
        if (node != null)
        {
            return node.m_bIsObstacle;
        }
        else
        {
            return true;
        }

    }

    public void EnableObstacle(int row, int col, bool enable)
    {
        PathFindNode node = RowCol(row, col);
        if (node == null)
        {
            return;
        }
        node.m_bIsObstacle = enable;
    }
    /// <summary>
    /// Marks the inclusive rectangle between two corners given in any order. Cells outside the
    /// grid, including row or col -1, are skipped.
    /// </summary>
    public void EnableObstacle(int row1, int col1, int row2, int col2, bool enable)
    {
        int min_row = (row1 > row2) ? row2 : row1;
        int min_col = (col1 > col2) ? col2 : col1;
        int max_row = (row1 > row2) ? row1 : row2;
        int max_col = (col1 > col2) ? col1 : col2;
        for (int col = min_col; col <= max_col; ++col)
        {
            for (int row = min_row; row <= max_row; ++row)
            {
                PathFindNode node = RowCol(row, col);
                if (node != null)
                {
                    node.m_bIsObstacle = enable;
                }
            }
        }
    }

    /// <summary>
    /// Returns true at the first obstacle cell in the inclusive range. Off-grid cells are logged
    /// and otherwise count as free.
    /// </summary>
    public bool HaveObstacle(int row1, int col1, int row2, int col2)
    {
        int min_row = (row1 > row2) ? row2 : row1;
        int min_col = (col1 > col2) ? col2 : col1;
        int max_row = (row1 > row2) ? row1 : row2;
        int max_col = (col1 > col2) ? col1 : col2;
        bool is_have_obstacle = false;
        for (int col = min_col; col <= max_col; ++col)
        {
            for (int row = min_row; row <= max_row; ++row)
            {
                PathFindNode node = RowCol(row, col);
                if (node != null)
                {
                    if (node.m_bIsObstacle)
                    {
                        is_have_obstacle = true;
                        break;
                    }
                }
                else
                {
                    Debug.Log("ERROR:HaveObstacle()");
                }
            }
            if (is_have_obstacle)
            {
                break;
            }
        }
        return is_have_obstacle;
    }

    //Init grid
    public void Init(PathFindGridScanner scanner)
    {
         
        // Rebuilds every node from the scanner and marks obstacles, so the scanner must be
        // initialised first, and calling this again resets all flags. Negative sizes are only
        // logged, and the method carries on.
        if (scanner.SizeX < 0 || scanner.SizeY < 0)
        {
            Debug.Log("ERROR PathFindData::Init() param invaild");
        }

        this.m_iSizeX = scanner.SizeX;
        this.m_iSizeY = scanner.SizeY;

        //Init grid data
        this.m_arNodeList.Clear();
        for (int i = 0; i < scanner.Size; ++i)
        {
            PathFindNode temp_node = new PathFindNode();

            // Rect fields are copied one by one into the node's own rect, keeping the scanner's
            // index order.
            Rect temp_rect = scanner.Index(i);
            temp_node.m_Rect.x = temp_rect.x;
            temp_node.m_Rect.y = temp_rect.y;
            temp_node.m_Rect.width = temp_rect.width;
            temp_node.m_Rect.height = temp_rect.height;

            temp_node.m_iIndexInList = i;
            temp_node.m_arLinkNodeList = new List<PathFindNode>();

            temp_node.m_bIsObstacle = false;

            this.m_arNodeList.Add(temp_node);
        }

        
        for (int i = 0; i < this.m_arNodeList.Count; ++i)
        {
            // Neighbours are linked in the order row - 1, col + 1, row + 1, col - 1.
            // GetIndexByRowCol returns -1 for those beyond the edge, so corner nodes get two links
            // and border nodes three.
            int row = this.m_arNodeList[i].m_iIndexInList % m_iSizeX;
            int col = this.m_arNodeList[i].m_iIndexInList / m_iSizeX;


            int node = -1;
            //Left
            node = GetIndexByRowCol(row - 1, col);
            if (node >= 0)
            {
                this.m_arNodeList[i].m_arLinkNodeList.Add(this.m_arNodeList[node]);
            }

            //Up
            node = GetIndexByRowCol(row, col + 1);
            if (node >= 0)
            {
                this.m_arNodeList[i].m_arLinkNodeList.Add(this.m_arNodeList[node]);
            }

            //Right
            node = GetIndexByRowCol(row + 1, col);
            if (node >= 0)
            {
                this.m_arNodeList[i].m_arLinkNodeList.Add(this.m_arNodeList[node]);
            }

            //Down
            node = GetIndexByRowCol(row, col - 1);
            if (node >= 0)
            {
                this.m_arNodeList[i].m_arLinkNodeList.Add(this.m_arNodeList[node]);
            }
        }

        // The corner nodes give the grid bounds: row SizeX - 1 holds the lowest x, col SizeY - 1
        // the lowest z, and node (0, 0) the highest of both. The grid needs at least one cell on
        // each axis, or these lookups return null.
        PathFindNode node00 = this.RowCol(0, 0);
        PathFindNode nodeMaxX0 = this.RowCol(m_iSizeX - 1, 0);
        PathFindNode nodeMax0 = this.RowCol(0, m_iSizeY - 1);

        m_RECT.xMin = nodeMaxX0.m_Rect.xMin;
        m_RECT.xMax = node00.m_Rect.xMax;
        m_RECT.yMin = nodeMax0.m_Rect.yMin;
        m_RECT.yMax = node00.m_Rect.yMax;

        m_NodePreSizeX = node00.m_Rect.width;
        m_NodePreSizeZ = node00.m_Rect.height;

        //Get obstacle grid
        for (int i = 0; i < scanner.m_arObstacleList.Count; ++i)
        {
            // Off the grid both lookups give -1, which serves as the high end but not the low one,
            // so the low x and z edges are clamped to the grid, though never past the high edges.
            int x_s = GetRowByPositionX(Mathf.Min(Mathf.Max(scanner.m_arObstacleList[i].xMin, m_RECT.xMin), scanner.m_arObstacleList[i].xMax));
            // The rect's y is its high z edge, as _ScanObstacle builds it, so it gives the
            // smallest col. y - height is the low edge.
            int z_s = GetColByPositionZ(scanner.m_arObstacleList[i].yMin);
            int x_e = GetRowByPositionX(scanner.m_arObstacleList[i].xMax);
            int z_e = GetColByPositionZ(Mathf.Min(Mathf.Max(scanner.m_arObstacleList[i].yMin + scanner.m_arObstacleList[i].height * -1, m_RECT.yMin), scanner.m_arObstacleList[i].yMin));
            // Row and col ends come out in either order, and EnableObstacle sorts them.
            EnableObstacle(x_s, z_s, x_e, z_e, true);
        }

        for (int i = 0; i < scanner.m_arSphereObstacleList.Count; ++i)
        { 
            // The y component is the radius. Adding it gives the smaller row and col, because both
            // count down from the high edges, and only the far, low ends are clamped to the grid.
            float rangle = scanner.m_arSphereObstacleList[i].y;
            int x_min = GetRowByPositionX(scanner.m_arSphereObstacleList[i].x + rangle);
            int z_min = GetColByPositionZ(scanner.m_arSphereObstacleList[i].z + rangle);
            int x_max = GetRowByPositionX(Mathf.Max(scanner.m_arSphereObstacleList[i].x - rangle, m_RECT.xMin));
            int z_max = GetColByPositionZ(Mathf.Max(scanner.m_arSphereObstacleList[i].z - rangle, m_RECT.yMin));

            Vector3 shpere_center = new Vector3(scanner.m_arSphereObstacleList[i].x, 0, scanner.m_arSphereObstacleList[i].z);
            float range = scanner.m_arSphereObstacleList[i].y;
            for (int z = z_min; z <= z_max; ++z)
            {
                for (int x = x_min; x <= x_max; ++x)
                {
                    PathFindNode node = RowCol(x, z);
                    if (node == null)
                    {
                        continue;
                    }

                    // The test point is the cell centre, moved to the cell's high x or z edge when
                    // the centre lies below the circle centre on that axis. For a circle at (0, 0)
                    // with radius 0.5 and the cell x -0.667 to -0.5, z 0 to 0.1667, the point is
                    // (-0.5, 0.083), about 0.507 away, so the cell stays free.
                    float grid_pos_x = node.m_Rect.xMin + node.m_Rect.width * 0.5f;
                    float grid_pos_z = node.m_Rect.yMin + node.m_Rect.height * 0.5f;
                    if (grid_pos_x < shpere_center.x)
                    {
                        grid_pos_x = node.m_Rect.xMin + node.m_Rect.width;
                    }
                    if (grid_pos_z <= shpere_center.z)
                    {
                        grid_pos_z = node.m_Rect.yMin + node.m_Rect.height;
                    }

                    Vector3 grid_pos = new Vector3(grid_pos_x, 0, grid_pos_z);
                    float dis = (shpere_center - grid_pos).magnitude;
                    if (dis <= range)
                    {
                        EnableObstacle(x, z, true);
                    }
                }
            }
        }


        for (int i = 0; i != scanner.m_arObstacleIndex.Count;++i)
        {
            // Scanner indices map straight to row and col because node i was copied from scanner
            // rect i. An index past the grid gives a col past the end and is skipped.
            int index = scanner.m_arObstacleIndex[i];
            int row = index % m_iSizeX;
            int col = index / m_iSizeX;
            EnableObstacle(row, col, true);
        }
    }


    //For debug
    private void _DrawRect(CameraLineMaker lineMaker, float left, float top, float right, float bottom, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }

        // Edges are added in the order top, right side, bottom, left side, reusing two vectors.
        // top and bottom are z values at the given height.
        Vector3 pos1 = Vector3.zero;
        Vector3 pos2 = Vector3.zero;

        pos1.x = left;
        pos1.y = height;
        pos1.z = top;
        pos2.x = right;
        pos2.y = height;
        pos2.z = top;
        lineMaker.AddLine(pos1, pos2, color);

        pos1.x = right;
        pos1.y = height;
        pos1.z = top;
        pos2.x = right;
        pos2.y = height;
        pos2.z = bottom;
        lineMaker.AddLine(pos1, pos2, color);

        pos1.x = right;
        pos1.y = height;
        pos1.z = bottom;
        pos2.x = left;
        pos2.y = height;
        pos2.z = bottom;
        lineMaker.AddLine(pos1, pos2, color);

        pos1.x = left;
        pos1.y = height;
        pos1.z = bottom;
        pos2.x = left;
        pos2.y = height;
        pos2.z = top;
        lineMaker.AddLine(pos1, pos2, color);


    }

    public void DrawGrid(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }
        // Each node gets its own outline, so edges shared by two cells are added twice.
        for (int i = 0; i < Size; i++)
        {
            Rect rc = this.Index(i).m_Rect;
            _DrawRect(lineMaker, rc.xMin, rc.yMin, rc.xMax, rc.yMax, height, color);
        }

    }


    /// <summary>
    /// Draws rowSize + 1 lines along z and colSize + 1 lines along x over rc, computed from rc
    /// alone and not from the nodes.
    /// </summary>
    public void DrawGrid(CameraLineMaker lineMaker, Rect rc, int rowSize, int colSize, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }
        for (int i = 0; i <= rowSize; ++i)
        {
            Vector3 p1 = Vector3.zero;
            Vector3 p2 = Vector3.zero;
            p1.x = rc.xMin + rc.width / rowSize * i;
            p1.y = height;
            p1.z = rc.yMin;
            p2.x = p1.x;
            p2.y = height;
            p2.z = rc.yMax;
            lineMaker.AddLine(p1, p2, color);
        }
        for (int i = 0; i <= colSize; ++i)
        {
            Vector3 p1 = Vector3.zero;
            Vector3 p2 = Vector3.zero;
            p1.x = rc.xMin;
            p1.y = height;
            p1.z = rc.yMin + rc.height / colSize * i;
            p2.x = rc.xMax;
            p2.y = height;
            p2.z = p1.z;
            lineMaker.AddLine(p1, p2, color);
        }
    }

    public void DrawObstacle(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }
        for (int i = 0; i < this.Size; i++)
        {
            Rect rect = this.Index(i).m_Rect;

            // Each obstacle cell gets a cross made of its two diagonals.
            if (this.Index(i).m_bIsObstacle)
            {
                Vector3 p1 = Vector3.zero;
                Vector3 p2 = Vector3.zero;
                p1.x = rect.xMin;
                p1.y = height;
                p1.z = rect.yMin;
                p2.x = rect.xMax;
                p2.y = height;
                p2.z = rect.yMax;
                lineMaker.AddLine(p1, p2, color);

                Vector3 p3 = Vector3.zero;
                Vector3 p4 = Vector3.zero;
                p3.x = rect.xMax;
                p3.y = height;
                p3.z = rect.yMin;
                p4.x = rect.xMin;
                p4.y = height;
                p4.z = rect.yMax;
                lineMaker.AddLine(p3, p4, color);
            }

        }
    }

    /// <summary>
    /// Clears the flags for scanner indices such as those from CalObstacleGrid. A node keeps only
    /// one flag, so cells also blocked by other obstacles are freed too.
    /// </summary>
    public void RemoveObstacle(List<int> obstacle_grid)
    {
        foreach(int index in obstacle_grid)
        {
            int row = index % m_iSizeX;
            int col = index / m_iSizeX;
            this.EnableObstacle(row, col, false);
        }
    }

};

/// <summary>
/// Search record for one node. m_ReturnInfo links back towards the start, and m_iDistance is the
/// Manhattan estimate to the goal rather than the cost so far.
/// </summary>
public class PathFindFindInfo
{
    public PathFindNode m_Node;

    public PathFindFindInfo m_ReturnInfo;

    public int m_iDistance = 999999;

    public bool m_iIsExpanded;
};

/// <summary>
/// Greedy best-first search over PathFindData: each step expands the unexpanded record closest to
/// the goal by Manhattan distance, ignoring the steps already taken. A node gets a record only
/// once, with its parent being whichever node reached it first, so the path found need not be the
/// shortest.
/// </summary>
public class PathFindFinder
{
    private PathFindData m_Data;

    /// <summary>
    /// Filled only on success, from start to goal inclusive, and empty otherwise.
    /// </summary>
    public List<PathFindFindInfo> m_ResultList = new List<PathFindFindInfo>();
    private List<PathFindFindInfo> m_InfoList = new List<PathFindFindInfo>();
    /// <summary>
    /// Set when the expansion cap ends a search. Early returns before the search leave the previous
    /// value.
    /// </summary>
    private bool m_IsExpandTooMuch;

    public bool IsExpandTooMuch
    {
        get
        {
            return m_IsExpandTooMuch;
        }
    }

    /// <summary>
    /// A linear scan over every record, so each neighbour check takes longer as the record list
    /// grows.
    /// </summary>
    private bool _IsIndexInInfoList(int index)
    {
        bool is_in_info_list = false;
        for (int i = 0; i < m_InfoList.Count; ++i)
        {
            if (m_InfoList[i].m_Node.m_iIndexInList == index)
            {
                is_in_info_list = true;
                break;
            }
        }
        return is_in_info_list;
    }

    /// <summary>
    /// Manhattan distance: (0, 0) to (3, 4) gives 7.
    /// </summary>
    private int _CalDistance(int row1, int col1, int row2, int col2)
    {
        int row = (row1 > row2) ? row1 - row2 : row2 - row1;
        int col = (col1 > col2) ? col1 - col2 : col2 - col1;
        return row + col;
    }

    /// <summary>
    /// Both lists are cleared first, so any early return leaves an empty result.
    /// </summary>
    public void FindByRowCol(int stRow, int stCol, int edRow, int edCol)
    {
        this.m_InfoList.Clear();
        this.m_ResultList.Clear();

        if (this.m_Data == null)
        {
            return;
        }
        PathFindNode st_node = m_Data.RowCol(stRow, stCol);
        PathFindNode ed_node = m_Data.RowCol(edRow, edCol);
        if (st_node == null || ed_node == null)
        {
            return;
        }
        if (st_node.m_bIsObstacle || ed_node.m_bIsObstacle)
        {
            return;
        }

        //Init
        PathFindFindInfo st_info = new PathFindFindInfo();
        st_info.m_Node = st_node;
        st_info.m_ReturnInfo = null;
        st_info.m_iDistance = this._CalDistance(stRow, stCol, edRow, edCol);
        st_info.m_iIsExpanded = false;
        this.m_InfoList.Add(st_info);

        //Try to find path
        bool is_quit = false;
        int smDistance = 999999;
        int expand_num = 0;
        //Expand at most max_can_expand_num node, to make sure it will not find so far when block the road
        int max_can_expand_num = 170;
        m_IsExpandTooMuch = false;
        while (!is_quit)
        {
            PathFindFindInfo min_distance_info = null;
            smDistance = 999999;
            // The strict less-than keeps the earliest record among equal distances.
            foreach (PathFindFindInfo info in this.m_InfoList)
            {
                if (info.m_iIsExpanded == true)
                {
                    continue;
                }

                if (info.m_iDistance < smDistance)
                {
                    min_distance_info = info;
                    smDistance = info.m_iDistance;
                }
            }

            if (min_distance_info == null)
            {
                is_quit = true;
                m_InfoList.Clear();
                break;
            }

            // The cap is tested before the goal check, so after 171 expansions the search ends
            // even if this pick is the goal.
            if (expand_num > max_can_expand_num)
            {
                is_quit = true;
                m_InfoList.Clear();
                m_IsExpandTooMuch = true;
                break;
            }

            // Reaching the goal exits with m_InfoList intact, which the path rebuild below needs.
            // The other exits clear it.
            if (min_distance_info.m_Node.m_iIndexInList == this.m_Data.GetIndexByRowCol(edRow, edCol))
            {
                is_quit = true;
                break;
            }

            //In foreach, can not remove node
            foreach (PathFindNode node in min_distance_info.m_Node.m_arLinkNodeList)
            {
                // Records already present, expanded or not, are never updated, and obstacle
                // neighbours get no record.
                if (this._IsIndexInInfoList(node.m_iIndexInList))
                {
                    continue;
                }
                if (node.m_bIsObstacle)
                {
                    continue;
                }

                PathFindFindInfo info = new PathFindFindInfo();
                info.m_Node = node;
                info.m_ReturnInfo = min_distance_info;
                info.m_iDistance = _CalDistance(m_Data.GetRow(node.m_iIndexInList), m_Data.GetCol(node.m_iIndexInList), edRow, edCol);
                info.m_iIsExpanded = false;

                m_InfoList.Add(info);
            }

            min_distance_info.m_iIsExpanded = true;
            expand_num++;
        }


        // An empty list means the search ran out of nodes or hit the cap.
        if (this.m_InfoList.Count == 0)
        {
            Debug.Log("No way to target...");
            return;
        }

        PathFindFindInfo lastInfo = null;
        foreach (PathFindFindInfo info in this.m_InfoList)
        {
            if (info.m_Node.m_iIndexInList == ed_node.m_iIndexInList)
            {
                lastInfo = info;
                break;
            }
        }

        //save result
        if (lastInfo != null)
        {
            // Following m_ReturnInfo goes from goal to start, and Reverse puts the start first.
            // When start equals goal, the result has one entry.
            for (PathFindFindInfo info = lastInfo; info != null; info = info.m_ReturnInfo)
            {
                this.m_ResultList.Add(info);
            }
            this.m_ResultList.Reverse();
        }


    }

    //all should be init first
    public void Init(PathFindData data)
    {
        // The finder keeps this reference, so obstacle changes made later through EnableObstacle
        // or RemoveObstacle show up in later searches. Without data, FindByRowCol returns an empty
        // result.
        this.m_Data = data;
    }

};
