using UnityEngine;
using System.Collections.Generic;

//! Utility to create a grid of tree groups from tree prefabs, adapting to custom splits of the terrain grid
[System.Serializable]
public class TreeGridRow
{
    public GameObject[] divisions;
}
 
/// <summary>
/// Sorts loose trees into a rows × columns grid of empty parent objects over the given x-z bounds.
/// </summary>
public class TreeGridMaker : MonoBehaviour
{
    //! The list of trees that are all created from prefabs, but not yet added to any group
    public List<GameObject> unsortedTrees;
    
    public float minX;
    public float maxX;
    public float minZ;
    public float maxZ;
    
    public int numberOfRows;
    public int numberOfColumns;
    
    public TreeGridRow[] grid;

    //! Create the tree groups.
    public void MakeTreeGrid()
    {
        // The grid is built only once; later calls reuse the cells, so changing bounds or counts
        // afterward needs the grid cleared first.
        if (grid.Length == 0)
        {
            CreateGrid();
        }
        // For every tree, check which grid cell it belongs to, then add the tree as a child to that grid cell
        while(unsortedTrees.Count > 0)
        {
            GameObject trgRow = GetDivisionForTree(unsortedTrees[0]);
            unsortedTrees[0].transform.parent = trgRow.transform;
            unsortedTrees.RemoveAt(0);
        }
    }
    
    //! Create the grid of tree groups (= rectanglular areas) - empty ones which aren't even displayed.
    void CreateGrid()
    {
        grid = new TreeGridRow[numberOfRows];
        for (int r = 0; r < numberOfRows; ++r )
        {
            grid[r] = new TreeGridRow();
            grid[r].divisions = new GameObject[numberOfColumns];
            for (int d = 0; d < numberOfColumns; ++d )
            {
                GameObject div = new GameObject("Tree Grid Division (" + r + "," + d + ")");
                
                // Cell size, e.g. x from 0 to 1000 with 4 columns gives 250; the cell centre of
                // column 1 is then at 375.
                float sizeX = (maxX - minX) / numberOfColumns;
                float sizeZ = (maxZ - minZ) / numberOfRows;
                
                div.transform.position = new Vector3(minX + sizeX * (d + 0.5f), 0, minZ + sizeZ * (r + 0.5f));
                
                grid[r].divisions[d] = div;
            }
        }
    }
    
    //! Return the tree group the tree belongs to
    GameObject GetDivisionForTree(GameObject tree)
    {
        float sizeX = (maxX - minX) / numberOfColumns;
        float sizeZ = (maxZ - minZ) / numberOfRows;
        
        // Determine in which group rectangle the tree falls.
        // Note that they may be outside of the scheduled area.
        // We deal with this by putting the tree in the nearest group rectangle.
        int rowNo = Mathf.FloorToInt((tree.transform.position.z - minZ) / sizeZ);
        // Clamped so trees outside the bounds go to the nearest edge cell instead of indexing out
        // of range.
        rowNo = Mathf.Max(0, Mathf.Min(numberOfRows-1, rowNo));
        int colNo = Mathf.FloorToInt((tree.transform.position.x - minX) / sizeX);
        colNo = Mathf.Max(0, Mathf.Min(numberOfColumns-1, colNo));

        return grid[rowNo].divisions[colNo];
    }
}
