/*
 * Builds one level scene, either picked at random or requested by number, by instantiating prefabs
 * under scene parents. GetTerrainToCreate or GetTerrainToCreateIfOnlyOne chooses a terrain number.
 * The matching Create method then sets the Manager's sky gradient, lays ground tiles and recolors
 * the floors, and for some terrains adds weather, trees and two layers of mountains. Globals and
 * Manager are looked up in Start, so neither entry point may run before Start. Inside a terrain
 * the order matters: sky colors come before mountains that copy them, and weather comes before
 * trees that read it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainCreation : MonoBehaviour
{
    public List<bool> terrainsList;
    private Globals globals;
    private Manager manager;
    public GameObject groundParent;
    public List<GameObject> groundTiles;
    public List<GameObject> treesPrefabsList;
    public List<GameObject> backgroundsList;
    public List<Color> colorsOfMainFloorList;
    public List<Color> rampsColorsList;
    public List<Color> boulderColorsList;
    /// <summary>
    /// colorIndex holds the terrain number 0 to 5 written by ChangeColorOfMainFloors.
    /// boulderColorIndex changes in this class only in CreateRainbowRide, which sets it to 1.
    /// </summary>
    public int colorIndex;
    public int boulderColorIndex;
    public GameObject snowParticles;
    public GameObject ventiscaParticles;
    public List<GameObject> mountainsPrefabsList;
    public GameObject mountainsGroup;
    public GameObject mountainsGroupLayer2;
    public List<Sprite> topOfMountainsList;
    public List<Sprite> mountainShadowList;
    public GameObject mainFloorBottom;
    public GameObject mainFloorMiddle;
    public GameObject mainFloorTop;
    public GameObject lowFloor;
    public GameObject mountainsFloor;
    public List<Color> IcySkyColorListTop;
    public List<Color> IcySkyColorListBottom;
    public List<Color> desertSkyColorListTop;
    public List<Color> desertSkyColorListBottom;
    public List<Color> meadowSkyColorListTop;
    public List<Color> meadowSkyColorListBottom;
    public List<Color> rainbowSkyColorListTop;
    public List<Color> rainbowSkyColorListBottom;
    public GameObject starGroup;
    public GameObject mountainGroupParent;
    public GameObject happyGlassBGPanel;
    public GameObject createObstaclesPrefabs;
    public List<Material> bgMaterialsList;
    public GameObject bgImagePanel;
    public GameObject degradedPanelBg;

    /// <summary>
    /// Set to true only by CreateRainbowRide; nothing in this class sets it back to false.
    /// </summary>
    public bool isLetterWhite;

    // Start is called before the first frame update
    void Start()
    {
        // Both lookups happen here, so calling a terrain entry point before Start would leave
        // globals and manager null.
        globals = FindObjectOfType<Globals>();
        manager = FindObjectOfType<Manager>();
        // Particles and the happy glass panel start hidden, so only a terrain that wants them
        // turns them on; CreateSnowVentisca decides the ice weather later.
        snowParticles.SetActive(false);
        ventiscaParticles.SetActive(false);
        happyGlassBGPanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Builds the terrain with the given number directly, with no random pick: 0 ice, 1 desert, 2
    /// meadow, 3 rainbow ride, 4 happy glass, 5 beach. Any other value builds nothing.
    /// </summary>
    public void GetTerrainToCreateIfOnlyOne(int index)
    {
        switch (index)
        {
            case 0:
                //ice level
                CreateIceTerrain();
                break;

            case 1:
                // desert level
                CreateDesertTerrain();
                break;

            case 2:
                // meadow level
                CreateMeadowTerrain();
                break;

            case 3:
                // rainbow ride
                CreateRainbowRide();
                break;

            case 4:
                // happy glass
                CreateHappyGlassTerrain();
                break;

            case 5:
                // beach level
                CreateBeachTerrain();
                break;
        }
    }

    public void GetTerrainToCreate()
    {
        int terrain = 0;

        // Picks an index from 0 to mapImages.Count - 1 and rerolls until globals.isMapSelected
        // marks it selected. At least one index in that range must be true, or this loop never
        // ends. With only one map selected it keeps rerolling until it lands on that index.
        terrain = Random.Range(0, globals.mapImages.Count);
        while (!globals.isMapSelected[terrain])
        {
            terrain = Random.Range(0, globals.mapImages.Count);
        }

        // The zero-based pick is shifted onto these one-based cases, so the mapping matches
        // GetTerrainToCreateIfOnlyOne: a pick of 2 becomes case 3 and builds the meadow.
        switch (terrain+1)
        {
            case 1:
                //ice level
                CreateIceTerrain();
                break;

            case 2:
                // desert level
                CreateDesertTerrain();
                break;

            case 3:
                // meadow level
                CreateMeadowTerrain();
                break;

            case 4:
                // rainbow ride
                CreateRainbowRide();
                break;

            case 5:
                // happy glass
                CreateHappyGlassTerrain();
                break;

            case 6:
                // beach level
                CreateBeachTerrain();
                break;
        }
    }

    // ice level
    private void CreateIceTerrain()
    {
        // Sky colors are applied first, because CreateMountains below tints the mountains from the
        // two colors in manager.skyMat.
        manager.topColorSky = IcySkyColorListTop;
        manager.bottomColorSky = IcySkyColorListBottom;
        manager.ChangeSkyColors();

        CreateGroundTiles(groundTiles[0], -8.23f, 350, 9.5f);

        ChangeColorOfMainFloors(colorsOfMainFloorList[0], colorsOfMainFloorList[0], 0);
        // Weather must be chosen before CreateTrees, which checks whether either particle object
        // is active to choose a snow tree. Ice passes index 3 as the first snow tree and index 2
        // as the second.
        CreateSnowVentisca();
        CreateTrees(treesPrefabsList[0], treesPrefabsList[1], treesPrefabsList[3], treesPrefabsList[2], false);
        // Ice mountains get snow tops, shadows 0 to 3 and sky tinting. The front row is at scale
        // 3.2 every 5 units, the back row at scale 1.2 every 4 units.
        CreateMountains(mountainsPrefabsList[0], true, 0, 3, true, 3.2f, -137f, 5f, 1.2f, 4f, -1.1f);

        // ACTIVE ICE UI
        bgImagePanel.SetActive(false);
        degradedPanelBg.SetActive(true);
    }


    //  desert level
    private void CreateDesertTerrain()
    {
        manager.topColorSky = desertSkyColorListTop;
        manager.bottomColorSky = desertSkyColorListBottom;
        manager.ChangeSkyColors();

        CreateGroundTiles(groundTiles[1], -8.23f, 350, 9.5f);

        // The same prefab fills all four tree slots, so neither weather nor race number changes
        // the tree; the true flag adds the low random band.
        CreateTrees(treesPrefabsList[4], treesPrefabsList[4], treesPrefabsList[4], treesPrefabsList[4], true);
        // Desert mountains use the second prefab with no snow tops and shadows 4 to 5. They keep
        // the prefab's own color because tinting is off, and are spaced 8 units apart.
        CreateMountains(mountainsPrefabsList[1], false, 4, 5, false, 4.2f, -134f, 8f, 1.8f, 8f, -2f);
        ChangeColorOfMainFloors(colorsOfMainFloorList[1], colorsOfMainFloorList[2], 1);

        //ACTIVATE DESERT UI
        bgImagePanel.SetActive(false);
        degradedPanelBg.SetActive(true);
    }

    // meadow level
    private void CreateMeadowTerrain()
    {
        manager.topColorSky = meadowSkyColorListTop;
        manager.bottomColorSky = meadowSkyColorListBottom;
        manager.ChangeSkyColors();

        CreateGroundTiles(groundTiles[2], -6.1f, 350, 9.5f);

        // Meadow never calls CreateSnowVentisca, so with the particles still off from Start the
        // normal slots apply: index 5 on most races, index 6 when the race number is a multiple of
        // 3.
        CreateTrees(treesPrefabsList[5], treesPrefabsList[6], treesPrefabsList[5], treesPrefabsList[6], true);
        CreateMountains(mountainsPrefabsList[0], false, 0, 3, true, 3.2f, -137f, 5f, 1.2f, 4f, -1.1f);
        ChangeColorOfMainFloors(colorsOfMainFloorList[5], colorsOfMainFloorList[4], 2);

        //ACTIVATE MEADOW UI
        bgImagePanel.SetActive(false);
        degradedPanelBg.SetActive(true);
    }


    // rainbow ride
    private void CreateRainbowRide()
    {
        manager.topColorSky = rainbowSkyColorListTop;
        manager.bottomColorSky = rainbowSkyColorListBottom;
        manager.ChangeSkyColors();

        // Rainbow ride builds no trees or mountains; its 250 tiles sit higher, at y 2.81, spaced
        // 18.89 apart.
        CreateGroundTiles(groundTiles[3], 2.81f, 250, 18.89f);
        ChangeColorOfMainFloors(colorsOfMainFloorList[5], colorsOfMainFloorList[5], 3);
        // The star group is parented under the same parent object the mountain groups would use.
        Instantiate(starGroup, mountainGroupParent.transform);
        isLetterWhite = true;

        //ACTIVATE RAINBOW UI
        bgImagePanel.SetActive(false);
        degradedPanelBg.SetActive(true);

        boulderColorIndex = 1;
    }

    //  happy
    private void CreateHappyGlassTerrain()
    {
        // Happy glass leaves the Manager's sky lists untouched and shows its own background panel
        // instead.
        CreateGroundTiles(groundTiles[4], 2.83f, 250, 18.5f);
        happyGlassBGPanel.SetActive(true);
        ChangeColorOfMainFloors(colorsOfMainFloorList[5], colorsOfMainFloorList[5], 4);

        // The obstacle prefab is parented under the main camera's transform, so it moves with the
        // camera.
        Instantiate(createObstaclesPrefabs, Camera.main.GetComponentInParent<Transform>());

        //ACTIVATE HAPPYGLASS UI
        bgImagePanel.SetActive(false);
        degradedPanelBg.SetActive(true);
    }

    //  beach
    private void CreateBeachTerrain()
    {
        // Beach is the only terrain that shows the textured background panel, using the first
        // material, and hides the gradient panel. It lays 500 tiles 5.5 apart at y -7.
        bgImagePanel.SetActive(true);
        degradedPanelBg.SetActive(false);
        bgImagePanel.GetComponent<MeshRenderer>().material = bgMaterialsList[0];
        CreateGroundTiles(groundTiles[5], -7f, 500, 5.5f);
        ChangeColorOfMainFloors(colorsOfMainFloorList[5], colorsOfMainFloorList[5], 5);
    }

    private void CreateSnowVentisca()
    {
        // The int overload excludes the upper bound, so level runs from 1 to 10. Values 1 to 3
        // show snow (30%), 4 to 5 show the ventisca object (20%), and 6 to 10 show neither (50%).
        int level = Random.Range(1, 11);

        if (level <= 3)
        {
            snowParticles.gameObject.SetActive(true);
            ventiscaParticles.SetActive(false);
        }
        else if (level <= 5)
        {
            snowParticles.gameObject.SetActive(false);
            ventiscaParticles.SetActive(true);
        }
        else
        {
            snowParticles.gameObject.SetActive(false);
            ventiscaParticles.SetActive(false);
        }
    }

    /// <summary>
    /// Picks one tree prefab for the whole call and scatters copies under groundParent in an
    /// optional low band, a fixed-height band, and, on every fifth race, three dense rows. A race
    /// number divisible by 3 picks the second variant and any other the first; active snow or
    /// ventisca particles pick the snow variant. For example, race 6 in a ventisca gives snowTree2
    /// and race 7 in clear weather gives normalTree1. Race 0 counts as a multiple of both 3 and 5.
    /// </summary>
    public void CreateTrees(GameObject normalTree1, GameObject normalTree2, GameObject snowTree1, GameObject snowTree2, bool createTreesLow)
    {
        GameObject chosenTree = null;
        
        if (globals.numberOfRace % 3 == 0)
        {
            if (ventiscaParticles.activeSelf || snowParticles.activeSelf)
            {
                chosenTree = snowTree2;
            }
            else
            {
                chosenTree = normalTree2;
            }
        }
        else
        {
            if (ventiscaParticles.activeSelf || snowParticles.activeSelf)
            {
                chosenTree = snowTree1;
            }
            else
            {
                chosenTree = normalTree1;
            }
        }

        if (createTreesLow)
        {
            // Adds 80 trees at random x from 0 to 3499 and random height from 0 to 4.4, drawn at
            // sorting order 3. The final scale is random between 1 and 1.5, replacing the 0.8 set
            // just before.
            for (int i = 0; i < 80; i++)
            {
                // Random local x from 0 to 3499.
                int xPosition = Random.Range(0, 3500);
                float offset = Random.Range(0f, 4.4f);
                GameObject newTree = Instantiate(chosenTree, groundParent.transform);
                newTree.GetComponent<SpriteRenderer>().sortingOrder = 3;
                newTree.transform.localPosition = new Vector3(xPosition, offset, 0);
                newTree.transform.localRotation = Quaternion.Euler(0, 0, 0);
                newTree.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                float scale = Random.Range(1f, 1.5f);
                newTree.transform.localScale = new Vector3(scale, scale, 1f);
            }
        }
        // Always runs: 150 trees at y 6.5 along the same 0 to 3499 span, keeping the prefab's
        // sorting order.
        for (int i = 0; i < 150; i++)
        {
            int xPosition = Random.Range(0, 3500);
            GameObject newTree = Instantiate(chosenTree, groundParent.transform);
            newTree.transform.localPosition = new Vector3(xPosition, 6.5f, 0);
            newTree.transform.localRotation = Quaternion.Euler(0, 0, 0);
            float scale = Random.Range(1f, 1.5f);
            newTree.transform.localScale = new Vector3(scale, scale, 1f);
        }


        // Every fifth race adds three layered rows, and race 15 also takes variant 2 from the rule
        // above. The lower rows are smaller, darker and sorted further back.
        if (globals.numberOfRace % 5 == 0)
        {
            for (int i = 0; i < 310; i++)
            {
                GameObject newTree = Instantiate(chosenTree, groundParent.transform);
                // x steps by 2 from 200, so the 310 trees run up to x 818.
                newTree.transform.localPosition = new Vector3((200 + (i * 2)), 6.4f, 0);
                newTree.transform.localRotation = Quaternion.Euler(0, 0, 0);
                float scale = Random.Range(1f, 2.5f);
                newTree.transform.localScale = new Vector3(scale, scale, 1f);
            }
            for (int i = 0; i < 300; i++)
            {
                GameObject newTree = Instantiate(chosenTree, groundParent.transform);
                // x runs from 204 in steps of 2.1 and ends at 831.9. Brightness drops by 0.2 in
                // HSV, and sorting order -2 puts this row behind the first.
                newTree.transform.localPosition = new Vector3((204 + (i * 2.1f)), 6.2f, 0);
                newTree.transform.localRotation = Quaternion.Euler(0, 0, 0);
                float scale = Random.Range(0.6f, 1f);
                newTree.transform.localScale = new Vector3(scale, scale, 1f);

                float H, S, V;
                Color.RGBToHSV(newTree.GetComponent<SpriteRenderer>().color, out H, out S, out V);
                V -= 0.2f;
                newTree.GetComponent<SpriteRenderer>().color = Color.HSVToRGB(H, S, V);
                newTree.GetComponent<SpriteRenderer>().sortingOrder = -2;
            }
            for (int i = 0; i < 300; i++)
            {
                GameObject newTree = Instantiate(chosenTree, groundParent.transform);
                newTree.transform.localPosition = new Vector3((204 + (i * 1.9f)), 6.1f, 0);
                newTree.transform.localRotation = Quaternion.Euler(0, 0, 0);
                float scale = Random.Range(0.6f, 0.8f);
                newTree.transform.localScale = new Vector3(scale, scale, 1f);

                float H, S, V;
                Color.RGBToHSV(newTree.GetComponent<SpriteRenderer>().color, out H, out S, out V);
                // Darker by 0.4 and sorted at -3, behind the other two rows; x runs from 204 in
                // steps of 1.9 and ends at 772.1.
                V -= 0.4f;
                newTree.GetComponent<SpriteRenderer>().color = Color.HSVToRGB(H, S, V);
                newTree.GetComponent<SpriteRenderer>().sortingOrder = -3;
            }
        }
    }

    /// <summary>
    /// Creates 45 mountains in mountainsGroup and 45 fainter ones in mountainsGroupLayer2, the i-th
    /// of each at x = -13 + i times its separation. With ice's 5 and 4, the front row ends at x 207
    /// and the back row at x 163. The prefab needs child 0 with a SpriteRenderer for the snow top
    /// and child 1 for the shadow.
    /// </summary>
    public void CreateMountains(GameObject mountainPrefab, bool useTopSnow, int shadowIndexInferior, int shadowIndexSuperior, bool changeColor, float scaleOfMountain, float lowGroundYPosition, float separationBetweenMountains, float scaleOfBackgroundMountains, float separationBetweenBGMountains, float positionYOfBGMoutains)
    {
        for (int i = 0; i < 45; i++)
        {
            GameObject Mountain = Instantiate(mountainPrefab, mountainsGroup.transform);
            float YPosition = Random.Range(-4.5f, -2f);
            // Gives a random z of 0 or 1, since the int upper bound is excluded, to vary depth
            // among overlapping mountains.
            int orderAtt = Random.Range(0, 2);
            Mountain.transform.localPosition = new Vector3(-13f + (i * separationBetweenMountains), YPosition, orderAtt);
            Mountain.transform.localRotation = Quaternion.Euler(0, 0, 0);
            Mountain.transform.localScale = new Vector3(scaleOfMountain, scaleOfMountain, 1f);

            if (changeColor)
            {
                float H1, S1, V1, Hp, Sp, Vp, Hr, Sr, Vr;
                Color.RGBToHSV(manager.skyMat.GetColor("_Color"), out H1, out S1, out V1);
                Color.RGBToHSV(manager.skyMat.GetColor("_Color1"), out Hp, out Sp, out Vp);
                if (H1 > Hp)
                {
                    H1 += 0.01f;
                }
                else
                {
                    H1 -= 0.01f;
                }
                Hr = H1;
                Sr = (S1 + Sp) / 2;
                Vr = (V1 + Vp) / 2;
                // A tinted mountain takes the plain RGBA average of the sky material's two colors;
                // for example, (1,0,0) and (0,0,1) give (0.5,0,0.5).
                Mountain.GetComponent<SpriteRenderer>().color = (manager.skyMat.GetColor("_Color") + manager.skyMat.GetColor("_Color1")) / 2;
            }

            if (useTopSnow)
            {
                int topIndex = Random.Range(0, topOfMountainsList.Count);
                Mountain.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = topOfMountainsList[topIndex];
            }

            // The +1 makes the upper shadow index inclusive, so bounds of 0 and 3 allow shadows 0,
            // 1, 2 or 3.
            int shadowIndex = Random.Range(shadowIndexInferior, shadowIndexSuperior + 1);
            Mountain.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = mountainShadowList[shadowIndex];

            GameObject backgroundMountain = Instantiate(mountainPrefab, mountainsGroupLayer2.transform);
            // Background mountains sit within 0.4 units of the given height.
            float backgroundYPosition = Random.Range(positionYOfBGMoutains - 0.4f, positionYOfBGMoutains + 0.4f);
            backgroundMountain.transform.localPosition = new Vector3(-13f + (i * separationBetweenBGMountains), backgroundYPosition, 0);
            backgroundMountain.transform.localRotation = Quaternion.Euler(0, 0, 0);
            backgroundMountain.transform.localScale = new Vector3(scaleOfBackgroundMountains, scaleOfBackgroundMountains, 1f);
            // The back mountain copies the front one's current color, tinted or not, then keeps
            // that RGB with alpha set to 0.7.
            backgroundMountain.GetComponent<SpriteRenderer>().color = Mountain.GetComponent<SpriteRenderer>().color;
            backgroundMountain.GetComponent<SpriteRenderer>().color = new Color(backgroundMountain.GetComponent<SpriteRenderer>().color.r, backgroundMountain.GetComponent<SpriteRenderer>().color.g, backgroundMountain.GetComponent<SpriteRenderer>().color.b, 0.7f);

            // Places the low ground floor at x 227, z 10 and the terrain's given height; the value
            // does not depend on i.
            mountainsFloor.transform.localPosition = new Vector3(227, lowGroundYPosition, 10);
        }
    }

    /// <summary>
    /// Lays amount + 3 tiles, starting three tiles left of zero, so the row also covers negative x.
    /// Ice's 350 tiles 9.5 apart span x -28.5 to 3315.5.
    /// </summary>
    public void CreateGroundTiles(GameObject groundTilePrefab, float YPosition, int amount, float separationBetweenTiles)
    {
        for (int i = -3; i < amount; i++)
        {
            GameObject newTile = Instantiate(groundTilePrefab, new Vector2(i * separationBetweenTiles, 0), Quaternion.identity, groundParent.transform);
            // Instantiate places the tile by world position; setting localPosition afterwards puts
            // it at the intended spot relative to groundParent, at the terrain's height.
            newTile.transform.localPosition = new Vector2(i * separationBetweenTiles, YPosition);
            newTile.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    /// <summary>
    /// The three main floor parts and the low floor share the first color, and the mountains floor
    /// gets the second. The third argument is only stored in colorIndex, which each terrain sets to
    /// its own number from 0 to 5.
    /// </summary>
    private void ChangeColorOfMainFloors(Color colorOfFloor, Color colorOfMountainsFloor, int indexOfColorForRamps)
    {
        colorIndex = indexOfColorForRamps;

        
        mainFloorTop.GetComponent<SpriteRenderer>().color = colorOfFloor;
        mainFloorMiddle.GetComponent<SpriteRenderer>().color = colorOfFloor;
        mainFloorBottom.GetComponent<SpriteRenderer>().color = colorOfFloor;

        lowFloor.GetComponent<SpriteRenderer>().color = colorOfFloor;

        mountainsFloor.GetComponent<SpriteRenderer>().color = colorOfMountainsFloor; 
    }
}
