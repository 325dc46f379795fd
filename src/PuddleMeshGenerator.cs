/*
 * Builds and animates a puddle out of two meshes that share one terrain-following vertex grid and
 * one triangle list but use different sprites, sub-sizes and lookup UVs. SetSize, the grow and
 * shrink coroutines and Bounce only write shadowSize or a sub-size and set mDirty. LateUpdate then
 * calls GenerateAlignedMesh, which samples the grid, builds the triangles and calls UpdateUVs,
 * which also resizes both box colliders. Small puddles carry randomly placed seedling sprites that
 * stretch in with growth and shrink away once the puddle turns big or is removed. Reset returns
 * the component to a fresh state, and OnLoad marks it as restored from a savegame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// Init expects a BoxCollider, a Renderer and an InputHandler on this GameObject, and SetSize and
/// Shrink later fetch a PuddleController and a Consumable from it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/PuddleMeshGenerator")]
public class PuddleMeshGenerator : MeshGenerator, IResetable, ISavegameSerializeable
{

    /// <summary>
    /// array of puddle normal sprites. Colors are taken care of using a color lookup texture
    /// </summary>
    public Sprite[] normalPuddleSprites;

    /// <summary>
    /// array of puddle transparent sprites. Colors are taken care of using a color lookup texture
    /// </summary>
    public Sprite[] transparentPuddleSprites;

    /// <summary>
    /// array of different sprites for the seedling, e.g flowers, sticks, etc...
    /// </summary>
    public Sprite[] grassSprites;

    /// <summary>
    /// mesh without the normally harshly cut edges of the normal limestone, e.g looks transparent around the edges
    /// </summary>
    CachedMesh mMeshTransparent;



    /// <summary>
    /// The seedling count is drawn from minSeedlings to maxSeedlings inclusive; SpawnSeedlings adds
    /// one to the upper bound because the integer Random.Range excludes its maximum.
    /// </summary>
    public int minSeedlings;
    public int maxSeedlings;

    /// <summary>
    /// Only Init reads this flag: a loaded puddle spawns seedlings only when the saveSize setter
    /// left it true, so it only has an effect when set before Init runs.
    /// </summary>
    bool mSpawnSeedlingsAtStart = true;

    private int _spriteIndex;

    /// <summary>
    /// currently chosen sprite from the sprite array to display
    /// </summary>
    [SaveGameValue]
    public int spriteIndex
    {
        get
        {
            return _spriteIndex;
        }
        set
        {
            _spriteIndex = value;
        }
    }

    /// <summary>
    /// Saves the current shadowSize. On restore, the setter turns the saved size into a scale
    /// factor and routes it through SetSize, so the usual growth, big-puddle and dirty logic
    /// applies.
    /// </summary>
    [SaveGameValue]
    public Vector2 saveSize {
        get { 
            return shadowSize;
        }
        set { 
            // The ratios are taken against the current shadowSize and averaged; e.g. current (2,2)
            // and saved (1,1) give (0.5 + 0.5) / 2 = 0.5, which is not below 0.5, so no seedlings
            // at Init, and SetSize(0.5) then uses mDefaultSize times 0.5.
            float averageScale = (value.x / shadowSize.x + value.y / shadowSize.y) / 2;
            mSpawnSeedlingsAtStart = averageScale < 0.5f;
            SetSize(averageScale);
        }
    }

    /// <summary>
    /// Set by ShrinkSeedlings and never cleared there, so after one removal RemoveSeedlings does
    /// nothing until Reset clears it.
    /// </summary>
    private bool mRemovingSeedlings = false;
    public Material seedlingMaterial;




    /// <summary>
    /// Set by Shrink; SetSize ignores every size change while this is true.
    /// </summary>
    private bool mIsBeingRemoved = false;
    /// <summary>
    /// Set by OnLoad; Init then keeps the restored size, and SetSize skips the grow animation and
    /// always marks the mesh dirty.
    /// </summary>
    private bool mIsLoadedFromSavegame = false;
    



    /// <summary>
    /// True while Grow runs. SetSize then only retargets toGrow, because Grow overwrites shadowSize
    /// every frame.
    /// </summary>
    private bool mIsGrowing = false;
    /// <summary>
    /// Seconds used by Grow and ShrinkAway; seedlings shrink in half this time.
    /// </summary>
    public float sizeChangeDuration = 1;



    //the base size are used to increment (and also decrement) a puddles size. These sizes modify the collider size, and mesh morph
    Vector2 toGrow = Vector2.zero;


    bool _isBigPuddle;

    /// <summary>
    /// Becomes true the first time SetSize gets a scale above 0.5, and only Reset clears it. Once
    /// it is set, the seedlings are gone and the transparent sub-size keeps its full factor even at
    /// small scales.
    /// </summary>
    public bool isBigPuddle
    {
        get
        {
            return _isBigPuddle;
        }

        private set
        {
            _isBigPuddle = value;
        }
    }

    /// <summary>
    /// While either flag is set, CalculateSubSizesForMeshSize leaves the matching sub-size alone,
    /// so the values Bounce writes survive each mesh regeneration.
    /// </summary>
    bool mTransparentMeshIsAnimated;
    bool mNormalMeshIsAnimated;



    /// <summary>
    /// size change are delegated to separate values, because we may want to animate the mesh sizes independently
    /// </summary>
    Vector2 mTransparentMeshSize = Vector2.zero;
    /// <summary>
    /// mTransparentMeshSize sizes and UV-maps mCachedMesh, while this one sizes and UV-maps
    /// mMeshTransparent; the sampled vertex grid covers the larger of the two.
    /// </summary>
    Vector2 mNormalMeshSize = Vector2.zero;

    /// <summary>
    /// These are UV2 coordinates into the 'puddles' lookup set for the current sprites. UpdateUVs
    /// writes them into every vertex, and they are refreshed whenever spriteIndex is picked or
    /// restored.
    /// </summary>
    Vector2 mNormalLookup;
    Vector2 mTransparentLookup;



    /// <summary>
    /// Parent of all seedling sprites. ShrinkSeedlings destroys it, after which SpawnSeedlings
    /// creates a new one.
    /// </summary>
    GameObject mSeedlingCarrier;

    /// <summary>
    /// The world collider is this object's own BoxCollider and the input collider sits on a child
    /// on the RaycastOnly layer; UpdateColliderPosition gives both the same size and center.
    /// </summary>
    BoxCollider mWorldCollider;
    BoxCollider mInputCollider;

    /// <summary>
    /// Vertex color for both meshes; it is applied on the next regeneration.
    /// </summary>
    Color mPuddleColor = Color.white;

    /// <summary>
    /// Creates the two renderers, the colliders and, when needed, the seedlings, then builds a
    /// first mesh. It must run before any regeneration, because GenerateAlignedMesh, UpdateUVs and
    /// UpdateColliderPosition use the meshes and colliders created here.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        // Sprites and lookup UVs are picked before any mesh exists, since UpdateUVs reads both.
        SetRandomSpriteIndex();

        // Both meshes start with one vertex; GenerateAlignedMesh later resizes them to the sampled
        // grid.
        mCachedMesh.UpdateVertexAmount(1);

        //set up the normally cut edges
        mMeshTransparent = new CachedMesh("TransparentPuddleMesh");
        mMeshTransparent.UpdateVertexAmount(1);


        LookupTextureManager.GetInstance().InitializeMaterial(shadowMaterial, "puddles");




        //put it in a child object, so its more prominent on the map
        GameObject normalPuddleMesh = new GameObject("normal");

        // The child named 'normal' renders mMeshTransparent with the shared material, while this
        // object itself renders mCachedMesh.
        normalPuddleMesh.AddComponent<MeshFilter>().mesh = mMeshTransparent.mesh;
        normalPuddleMesh.AddComponent<MeshRenderer>().sharedMaterial = shadowMaterial;
        normalPuddleMesh.transform.parent = transform.gameObject.transform;
        normalPuddleMesh.transform.localPosition = new Vector3(0, 0, 0.001f);

        // The puddle object doubles as the shadow carrier and is placed at y 0.01, keeping its x
        // and z.
        mShadow = gameObject;

        mShadow.AddComponent<MeshRenderer>().sharedMaterial = shadowMaterial;
		mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;
        mShadow.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);


        mWorldCollider = GetComponent<BoxCollider>();
        mWorldCollider.isTrigger = true;

        //in order for a script to get OnMouseUp and other events, it needs to have a collider that is 
        //attached to itself or an ancestor
        GameObject inputObject = new GameObject("InputObject");
        inputObject.layer = LayerMask.NameToLayer("RaycastOnly");
        inputObject.transform.parent = transform;
        inputObject.transform.localPosition = Vector3.zero;
        inputObject.transform.localScale = Vector3.one;
        mInputCollider = inputObject.AddComponent<BoxCollider>() as BoxCollider;

        mInputCollider.isTrigger = true;

        InputCollider colInputCollider = inputObject.AddComponent<InputCollider>();
        colInputCollider.handler = GetComponent<InputHandler>();

       
        // Render queue 2010 puts the puddle just after Unity's default geometry queue of 2000.
        // This changes the shared material, so every renderer using it is affected.
        GetComponent<Renderer>().sharedMaterial.renderQueue = 2010;


        // A fresh puddle always spawns seedlings, hidden until Grow enables them. A loaded puddle
        // spawns them only for small saved sizes and shows them at once, since no Grow runs for
        // it.
        if (!mIsLoadedFromSavegame || mSpawnSeedlingsAtStart)
        {
            SpawnSeedlings();

            if (mIsLoadedFromSavegame)
            {
                SpriteRenderer[] seedlingRenderer = GetComponentsInChildren<SpriteRenderer>();

                for (int i = 0; i < seedlingRenderer.Length; i++)
                {
                    seedlingRenderer[i].enabled = true;
                }
            }
        }



        // A fresh puddle starts at zero size. GenerateAlignedMesh then returns false straight away,
        // so it has no visible surface until SetSize gives it one. A loaded puddle keeps its size.
        if (!mIsLoadedFromSavegame)
            shadowSize = Vector2.zero;

		GenerateAlignedMesh(transform.position, shadowSize);
    }


    /// <summary>
    /// Recomputes both sub-sizes from meshSize, then writes the color, the lookup UV2 and the
    /// sprite UVs into each mesh, and finally resizes the colliders. verts must be the grid just
    /// given to both meshes, because the second pass reads mMeshTransparent.vertices.
    /// </summary>
    protected override void UpdateUVs(Vector3 position, Vector2 meshSize, Vector3[] verts, Color? vertexColor)
    {
        CalculateSubSizesForMeshSize(meshSize);


        //get our colors and our uvs
        Color[] colors = mCachedMesh.colors;
        Vector2[] uvs = mCachedMesh.uv;
        Vector2[] uv2 = mCachedMesh.uv2;



        //set up sprite and its data for UV calculation
        Sprite puddleSprite = transparentPuddleSprites[spriteIndex];


        // Adding size times anchor turns a vertex coordinate into a position across the mesh; with
        // width 1 and anchor 0.5, (x + 0.5) / 1 is 0 at x = -0.5 and 1 at x = 0.5.
        float offsetX = mTransparentMeshSize.x * shadowAnchor.x;
        float offsetY = mTransparentMeshSize.y * shadowAnchor.y;

        Rect spriteRect = puddleSprite.textureRect;
        Texture2D spriteTexture = puddleSprite.texture;
        float tW = spriteTexture.width;
        float tH = spriteTexture.height;

        // The fraction across the mesh is scaled into the sprite's rect and divided by the texture
        // size; e.g. fraction 0.5, xMin 64, width 128 and texture width 512 give (64 + 64) / 512 =
        // 0.25. Vertices beyond this mesh's own sub-size give fractions outside 0 to 1.
        float rectW = spriteRect.width;
        float rectH = spriteRect.height;
        float xMinUV = spriteRect.xMin;
        float yMinUV = spriteRect.yMin;

        //position the shadow uv atlassed texture onto the shadow mesh
        for (int i = 0; i < verts.Length; i++)
        {
            //set the color
            colors[i] = mPuddleColor;

            
            //normal puddles depend on a lookup texture instead of a color gradient, 
            //because color gradients cant display changing hues and saturations
            uv2[i] = mTransparentLookup;


            //calculate the new uv
            uvs[i].x = ((verts[i].x + offsetX) / mTransparentMeshSize.x * rectW + xMinUV) / tW;
            uvs[i].y = ((verts[i].z + offsetY) / mTransparentMeshSize.y * rectH + yMinUV) / tH;
        }

        mCachedMesh.colors = colors;
        mCachedMesh.uv = uvs;
        mCachedMesh.uv2 = uv2;



        
        //for the limestone version of the mesh, copy its vertices
        puddleSprite = normalPuddleSprites[spriteIndex];
        // These are the same vertices as the first mesh, because GenerateAlignedMesh gives both
        // meshes one array.
        verts = mMeshTransparent.vertices;

        offsetX = mNormalMeshSize.x * shadowAnchor.x;
        offsetY = mNormalMeshSize.y * shadowAnchor.y;


        //generate its uv layout
        colors = mMeshTransparent.colors;
        uvs = mMeshTransparent.uv;
        uv2 = mMeshTransparent.uv2;


        spriteRect = puddleSprite.textureRect;
        spriteTexture = puddleSprite.texture;
        tW = spriteTexture.width;
        tH = spriteTexture.height;

        rectW = spriteRect.width;
        rectH = spriteRect.height;
        xMinUV = spriteRect.xMin;
        yMinUV = spriteRect.yMin;
        for (int i = 0; i < verts.Length; i++)
        {
            //set the color
            colors[i] = mPuddleColor;

            
            //normal puddles depend on a lookup texture instead of a color gradient, 
            //because color gradients cant display changing hues and saturations
            uv2[i] = mNormalLookup;


            uvs[i].x = ((verts[i].x + offsetX) / mNormalMeshSize.x * rectW + xMinUV) / tW;
            uvs[i].y = ((verts[i].z + offsetY) / mNormalMeshSize.y * rectH + yMinUV) / tH;
        }

        mMeshTransparent.colors = colors;
        mMeshTransparent.uv = uvs;
        mMeshTransparent.uv2 = uv2;

        // The colliders follow the transparent sub-size, so they resize every time UVs are
        // regenerated.
        UpdateColliderPosition();
    }


    /// <summary>
    /// Sizes both colliders to the transparent sub-size with a fixed thickness of 0.05. The center
    /// x is -width * (anchor.x - 0.5): anchor 0.5 gives 0, and anchor 0 with width 2 gives 1. The
    /// center y is the ground height below the puddle minus the object's own y.
    /// </summary>
    void UpdateColliderPosition()
    {
        //update collider size
        Vector3 veryNewColSize = new Vector3(mTransparentMeshSize.x, 0.05f, mTransparentMeshSize.y);
        mWorldCollider.size = veryNewColSize;
        mInputCollider.size = veryNewColSize;

        float groundHeight = mWorldGen.GetGroundHeight(transform.position);
        Vector3 veryNewColPos = new Vector3(-veryNewColSize.x * (shadowAnchor.x - 0.5f), groundHeight - transform.position.y, -veryNewColSize.y * (shadowAnchor.y - 0.5f));
        mWorldCollider.center = veryNewColPos;
        mInputCollider.center = veryNewColPos;
    }


    /// <summary>
    /// Samples a terrain-following grid over the anchored rectangle that fits the larger of the two
    /// sub-sizes, builds one triangle list for it, gives both meshes these vertices and triangles,
    /// and optionally fills their UVs. It returns false without building triangles for a zero size,
    /// an empty grid or null vertices.
    /// </summary>
    protected override bool GenerateAlignedMesh(Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null)
    {
        if (meshSize.sqrMagnitude <= 0)
            return false;

        if (!vertexColor.HasValue)
            vertexColor = Color.white;

        CalculateSubSizesForMeshSize(meshSize);

        // The rectangle is shifted by anchor times the larger size; e.g. position.x 10, larger
        // width 2 and anchor 0.5 give xMin 9 and width 2.
        Rect shadowRect = new Rect(position.x - Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x) * shadowAnchor.x,
            position.z - Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y) * shadowAnchor.y,
            Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x), Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y));
        WorldGenerator.VertexData vertsData = mWorldGen.GetVertexDataInRect(shadowRect, shadowAnchor);

        if (vertsData.vertsPerColumn <= 0 || vertsData.vertsPerRow <= 0)
            return false;


        mCachedMesh.UpdateVertexAmount(vertsData.numVertices);
        mMeshTransparent.UpdateVertexAmount(vertsData.numVertices);




        Vector3[] verts = mWorldGen.GetVerticesInRect(shadowRect, shadowAnchor, vertsData, mCachedMesh.vertices);

        if (verts == null || vertsData.vertsPerColumn <= 0 || vertsData.vertsPerRow <= 0)
            return false;

        //generate the triangles
        int W = vertsData.vertsPerRow - 1;
        int H = vertsData.numVertices / vertsData.vertsPerRow;
        int maxW = H - 1;


        int totalTris = W * maxW * 6;

        mCachedMesh.UpdateTriangleAmount(totalTris);
        mMeshTransparent.UpdateTriangleAmount(totalTris);

        int[] tris = mCachedMesh.triangles;
        int pos = 0;
        int counter = 0;
        for (int i = 0; i < totalTris; i += 6)
        {
            tris[i] = pos;
            tris[i + 1] = pos + 1;
            tris[i + 2] = pos + 1 + H;
            tris[i + 3] = pos;
            tris[i + 4] = pos + H + 1;
            tris[i + 5] = pos + H;
            pos++;
            counter++;
            if (counter == maxW)
            {
                pos++;
                counter = 0;
            }
        }

        //fill the to wide triangle list with blank data
        for (int i = totalTris; i < tris.Length; i++)
        {
            // Leftover indices all point at vertex 0, forming degenerate triangles that draw
            // nothing.
            tris[i] = 0;
        }


        // Both meshes get the same vertex and index arrays; only their UVs, colors and lookups
        // differ.
        mCachedMesh.vertices = verts;
        mCachedMesh.triangles = tris;

        mMeshTransparent.vertices = verts;
        mMeshTransparent.triangles = tris;

        // Bounds are recalculated so that culling uses the new extent.
        mCachedMesh.mesh.RecalculateBounds();
        mMeshTransparent.mesh.RecalculateBounds();

        // meshSize is passed rather than the sub-sizes, because UpdateUVs recomputes them itself.
        if (generateUvs)
        {
            UpdateUVs(transform.position, meshSize, verts, vertexColor);
        }

        return true;
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        // Size, color and bounce changes only set mDirty, so the mesh is rebuilt at most once per
        // frame here. The flag is cleared even when generation returns false.
        if (mDirty)
        {
			GenerateAlignedMesh(transform.position, shadowSize);
            mDirty = false;
        }
    }

    /// <summary>
    /// Draws the footprint as a box 0.4 high. The anchor term shifts it like the collider center,
    /// and subtracting -0.2 on y lifts its center so the box spans from the object's y to 0.4 above
    /// it.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 pos = transform.position -
                new Vector3(shadowSize.x * (shadowAnchor.x - 0.5f), -0.2f, shadowSize.y * (shadowAnchor.y - 0.5f));
        Vector3 size = new Vector3(shadowSize.x, 0.4f, shadowSize.y);

        Gizmos.color = new Color(0.1f, 0.25f, 0.7f, 0.1f);
        Gizmos.DrawCube(pos, size);

        Gizmos.color = new Color(0.1f, 0.25f, 0.6f, 0.5f);
        Gizmos.DrawWireCube(pos, size);
    }


    /// <summary>
    /// Every running coroutine, including Grow, Bounce and seedling shrinking, is stopped before
    /// the shrink starts, so none of them can write sizes during removal.
    /// </summary>
    public void Shrink()
    {
        mIsBeingRemoved = true;
        StopAllCoroutines();

        GetComponent<Consumable>().enabled = false; //do not allow to consume during removal

        StartCoroutine(ShrinkAway(sizeChangeDuration));
    }




    /// <summary>
    /// Scales shadowSize linearly from its current value toward zero over duration, then hands the
    /// object to ObjectPool. Big puddles have already lost their seedlings, so only small ones
    /// start seedling removal here.
    /// </summary>
    IEnumerator ShrinkAway(float duration)
    {

        float timer = 0;

        Vector2 originalSize = shadowSize;

        if (!isBigPuddle)
            RemoveSeedlings();

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float percentage = timer / duration;

            //no need to invalidate the collider, as this routine is going to kill the puddle anyway
            shadowSize = (1 - percentage) * originalSize;
            // Only mDirty is set; LateUpdate does the rebuild.
            mDirty = true;


            yield return new WaitForEndOfFrame();
        }

        ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPuddlePuddle, 0, true);
        yield return null;
    }


    /// <summary>
    /// Creates a random number of hidden seedling sprites under the carrier, each at a random
    /// offset of up to 0.2 on x and z. An offset too close to an earlier one is redrawn. An
    /// existing carrier is reused, so new seedlings join any already there.
    /// </summary>
    void SpawnSeedlings()
    {
        if (mSeedlingCarrier == null)
        {
            mSeedlingCarrier = new GameObject("seedlings");

            mSeedlingCarrier.transform.parent = gameObject.transform;
            mSeedlingCarrier.transform.localPosition = Vector3.zero;
        }

        int seedlingCount = UnityEngine.Random.Range(minSeedlings, maxSeedlings + 1);
        List<Vector3> otherOffsets = new List<Vector3>();
        for (int i = 0; i < seedlingCount; i++)
        {
            GameObject seedling = new GameObject("seedling");
            seedling.transform.parent = mSeedlingCarrier.transform;


            SpriteRenderer sR = seedling.AddComponent<SpriteRenderer>();
            sR.enabled = false; //dont display seedlings until the lisp thing has animated them in
            sR.material = seedlingMaterial;
            sR.sprite = grassSprites[UnityEngine.Random.Range(0, grassSprites.Length)];


            sR.color = new Color(107 / 255f, 145 / 255f, 26 / 255f, 1);



            Vector3 offset = CalculateSeedlingPosition();



            // After 50 rejected offsets the method returns, so no further seedlings are created in
            // this call.
            int emergencyExit = 50;
            while (PositionToCloseToOtherSeedling(offset, otherOffsets))
            {
                //if we ever generated positions that are too close to each other, just fetch a new one
                offset = CalculateSeedlingPosition();
                emergencyExit--;
                if (emergencyExit <= 0)
                {
                    return;
                }
            }


            Vector3 seedlingPosition = transform.position + offset;
            // Each seedling is placed 0.1 below the ground height at its world position.
            float offsetToAvoidYTie = 0.1f;
            seedlingPosition.y = mWorldGen.GetGroundHeight(seedlingPosition) - offsetToAvoidYTie;
            seedling.transform.position = seedlingPosition;

            otherOffsets.Add(offset);
        }
    }

    /// <summary>
    /// Returns a uniform random offset in [-0.2, 0.2] on x and z, with y 0.
    /// </summary>
    Vector3 CalculateSeedlingPosition()
    {
        float maximumOffset = 0.20f;

        return new Vector3(UnityEngine.Random.Range(-maximumOffset, maximumOffset),
                                       0,
                                       UnityEngine.Random.Range(-maximumOffset, maximumOffset));
    }

    /// <summary>
    /// Reports whether newPos lies within 0.10 of any earlier position on both x and y; with an
    /// empty list it returns false.
    /// </summary>
    bool PositionToCloseToOtherSeedling(Vector3 newPos, List<Vector3> otherPositions)
    {

        float tolerance = 0.10f;
        float offsetToAvoidYTie = 0.10f;
        bool result = false;
        for (int i = 0; i < otherPositions.Count; i++)
        {
            result |= Mathf.Abs(otherPositions[i].x - newPos.x) < tolerance && Mathf.Abs(otherPositions[i].y - newPos.y) < offsetToAvoidYTie;
        }

        return result;
    }

    /// <summary>
    /// Animates a fresh puddle from zero to the size SetSize just stored: the target moves to
    /// toGrow, shadowSize restarts at zero and grows linearly, and the seedlings are shown and
    /// stretched in. Seedling height follows the progress, while width stays at 0.15 until 75 % and
    /// then widens to 1; e.g. at 0.875 the scale is (0.575, 0.875, 1).
    /// </summary>
    IEnumerator Grow(float duration)
    {
        toGrow = shadowSize;
        shadowSize = Vector2.zero;

        float timer = 0;

        mIsGrowing = true;

        SpriteRenderer[] seedlingRenderer = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < seedlingRenderer.Length; i++)
        {
            if (seedlingRenderer[i] != null)
            {
                seedlingRenderer[i].enabled = true;
            }
        }

        Transform[] seedlings = null;
        if (mSeedlingCarrier != null)
        {
            //skip the first entry, as this is the seedling carrier parent
            seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform).ToArray();
        }

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float percentage = timer / duration;

            // toGrow is read every frame, so a SetSize call during growth changes the target
            // mid-animation.
            shadowSize = toGrow * percentage;
            mDirty = true;

            if (mSeedlingCarrier != null)
            {
                float xScaleOffset = 0.75f;
                float initialScaleX = 0.15f;
                float valueX = percentage < xScaleOffset ?
                    initialScaleX :
                    Mathf.Lerp(initialScaleX, 1, (percentage - xScaleOffset) / (1 - xScaleOffset));


                Vector3 scale = new Vector3(valueX, percentage, 1);
                if (seedlings != null)
                {
                    for (int i = 0; i < seedlings.Length; i++)
                    {
                        if (seedlings[i] != null)
                        {
                            seedlings[i].localScale = scale;
                        }
                    }
                }

            }

            yield return null;
			
		}

        // Seedlings end at full scale, since the last frame's progress need not be exactly 1.
        if (seedlings != null)
        {
            for (int i = 0; i < seedlings.Length; i++)
            {
                if (seedlings[i] != null)
                {
                    seedlings[i].localScale = Vector3.one;
                }
            }
        }

        mIsGrowing = false;


        yield return null;
    }

    /// <summary>
    /// Sets shadowSize to mDefaultSize times size and marks the mesh dirty when it changed. A first
    /// non-zero size on a fresh puddle starts Grow, a call during Grow only retargets it, and calls
    /// during removal are ignored.
    /// </summary>
    public void SetSize(float size)
    {
        if (mIsBeingRemoved)
            return;


        if (mIsGrowing)
        {
            toGrow = mDefaultSize * size;
            return;
        }

        Vector2 originalSize = shadowSize;

        shadowSize = mDefaultSize * size;

        // Grow starts only when coming from zero, e.g. after Init or Reset, and never for a loaded
        // puddle, which therefore appears at its saved size at once.
        if (originalSize == Vector2.zero && shadowSize.sqrMagnitude > 0 && !mIsLoadedFromSavegame)
        {
            StartCoroutine(Grow(sizeChangeDuration));
        }


        if (shadowSize != originalSize || mIsLoadedFromSavegame)
        {
            //generate a mesh that's just as big as the shadow to display
            mDirty = true;
        }



        // The 0.5 threshold applies to the raw scale argument. Crossing it forbids spawning,
        // shrinks the seedlings away and bounces only the transparent mesh to mDefaultSize.
        if (!isBigPuddle && size > 0.5f)
        {
            GetComponent<PuddleController>().ForbidSpawn();
            RemoveSeedlings();
            StartCoroutine(Bounce(false, true));
            isBigPuddle = true;
            // Tutorial and challenge progress are reported only when no SaveGameManager exists or
            // it has finished loading, so a big puddle restored from a save does not report again.
            if (GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.FinishedLoading())
            {
                TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesLarge>(0, false, transform.position + Checkmark.OFFSET_PLANT, null);
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePuddles>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
            }


        }
    }

    /// <summary>
    /// Pulses both meshes to 130 % of their current sub-sizes and back. It is ignored while the
    /// transparent mesh is already animating.
    /// </summary>
    public void Bounce()
    {
        if (mTransparentMeshIsAnimated)
            return;

        StartCoroutine(Bounce(true, false));
    }

    /// <summary>
    /// Over 0.25 s, the first half lerps each animated sub-size from its start to 1.3 times the
    /// target, and the second half lerps back to the target. With returnToSize the target is the
    /// start, otherwise mDefaultSize. E.g. progress 0.25 gives Lerp(start, mid, 0.5). Once the
    /// flags clear, the next regeneration recomputes the sizes from shadowSize.
    /// </summary>
    IEnumerator Bounce(bool returnToSize, bool onlyBounceTransparent = true)
    {

        // The flags are set before the loop, so the first regeneration already skips the animated
        // sub-sizes.
        mNormalMeshIsAnimated = !onlyBounceTransparent;
        mTransparentMeshIsAnimated = true;

        float timer = 0;
        float duration = 0.25f;
        float percentage = 0;
        float mid = 0.5f;


        Vector2 startSize = mTransparentMeshSize;
        Vector2 midSize = returnToSize ? startSize * 1.3f : mDefaultSize * 1.3f;
        Vector2 endSize = returnToSize ? startSize : mDefaultSize;


        Vector2 startSizeNormal = mNormalMeshSize;
        Vector2 midSizeNormal = returnToSize ? startSizeNormal * 1.3f : mDefaultSize * 1.3f;
        Vector2 endSizeNormal = returnToSize ? startSizeNormal : mDefaultSize;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            percentage = timer / duration;


            if (percentage < mid)
            {
                mTransparentMeshSize = Vector2.Lerp(startSize, midSize, percentage * 2);

                if (!onlyBounceTransparent)
                {
                    mNormalMeshSize = Vector2.Lerp(startSizeNormal, midSizeNormal, percentage * 2);
                }
            }

            else
            {
                mTransparentMeshSize = Vector2.Lerp(midSize, endSize, (percentage - mid) * 2);

                if (!onlyBounceTransparent)
                {
                    mNormalMeshSize = Vector2.Lerp(midSizeNormal, endSizeNormal, (percentage - mid) * 2);
                }
            }

            mDirty = true;
            yield return new WaitForEndOfFrame();
        }


        mTransparentMeshIsAnimated = false;
        mNormalMeshIsAnimated = false;


        yield return null;
    }




    /// <summary>
    /// shrinks the seedlings away, as if there was no longer any sun
    /// </summary>
    public void RemoveSeedlings()
    {
        // Only one shrink can run at a time, and nothing happens once the carrier is gone.
        if (mSeedlingCarrier != null && !mRemovingSeedlings)
        {
            StartCoroutine(ShrinkSeedlings(sizeChangeDuration / 2));
        }
    }

    /// <summary>
    /// Runs the Grow seedling curve backwards: height falls with the remaining time, while width
    /// drops from 1 to 0.15 in the first quarter and then stays there. E.g. at 12.5 % elapsed,
    /// 0.875 remains and the width is 0.575. Afterwards the carrier and all its seedlings are
    /// destroyed immediately.
    /// </summary>
    IEnumerator ShrinkSeedlings(float duration)
    {

        mRemovingSeedlings = true;
        float timer = 0;

        Transform[] seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform).ToArray();


        while (timer < duration)
        {

            timer += Time.deltaTime;
            float percentage = timer / duration;
            percentage = 1 - percentage;

            float xScaleOffset = 0.75f;
            float initialScaleX = 0.15f;

            Vector3 scale = new Vector3(
                percentage < xScaleOffset ? initialScaleX :
                    Mathf.Lerp(initialScaleX, 1, (percentage - xScaleOffset) / (1 - xScaleOffset)),
                                        percentage,
                                        1);





            for (int i = 0; i < seedlings.Length; i++)
            {
                if (seedlings[i] != null)
                {
                    seedlings[i].localScale = scale;
                }
            }

            yield return null;
        }

        //destroy the seedlings
        GameObject.DestroyImmediate(mSeedlingCarrier);

        yield return null;
    }




    /// <summary>
    /// calculate the sub sizes for the two masks
    /// </summary>
    /// <param name="meshSize"></param>
    void CalculateSubSizesForMeshSize(Vector2 meshSize)
    {
        //get scaleFactor from 0 to 1
        float scaleFactorX = meshSize.x / mDefaultSize.x;
        // The scale factors are meshSize over mDefaultSize, so a puddle at default size gives 1.
        float scaleFactorY = meshSize.y / mDefaultSize.y;

        float transparentMeshScalar = 2;

        float normalMeshSubtractor = 0.15f;
        float maxAllowedSize = 5;

		// The normal sub-size is sin(factor·π/2) minus 0.15 times the default size, clamped to
		// 0..1, then times the default size. E.g. default (1,1) and meshSize (0.4,0.4): sin(0.628)
		// = 0.588, minus 0.15 gives 0.438; at factor 1 the result is 0.85.
		if (!mNormalMeshIsAnimated) {
			//scale the outer mesh a little slower than the mesh
			mNormalMeshSize.x = Mathf.Clamp01 (Mathf.Sin (scaleFactorX * Mathf.PI / 2.0f) - mDefaultSize.x * normalMeshSubtractor);
			mNormalMeshSize.y = Mathf.Clamp01 (Mathf.Sin (scaleFactorY * Mathf.PI / 2.0f) - mDefaultSize.y * normalMeshSubtractor);

			mNormalMeshSize.x *= mDefaultSize.x;
			mNormalMeshSize.y *= mDefaultSize.y;

			// The 0.001 floor keeps the divisions in UpdateUVs away from zero, and 5 caps the
			// size.
			mNormalMeshSize.x = Mathf.Clamp (mNormalMeshSize.x, 0.001f, maxAllowedSize);
			mNormalMeshSize.y = Mathf.Clamp (mNormalMeshSize.y, 0.001f, maxAllowedSize);
		}

		// The transparent sub-size is sin(min(2·factor, 1)·π/2), so it reaches 1 from factor 0.5
		// on. It is cut to 65 % while the factor is at most 0.5 and the puddle is not big, then
		// scaled by the default size. E.g. factor 0.4 gives sin(0.4π) = 0.951, times 0.65 = 0.618.
		if (!mTransparentMeshIsAnimated) {
			//only scale the transparent mesh to half the size or else the outer edges wont stay transparent
			mTransparentMeshSize.x = Mathf.Sin (Mathf.Clamp01 (scaleFactorX * transparentMeshScalar) * Mathf.PI / 2);
			mTransparentMeshSize.y = Mathf.Sin (Mathf.Clamp01 (scaleFactorY * transparentMeshScalar) * Mathf.PI / 2);

			mTransparentMeshSize.x = Mathf.Sin (Mathf.Clamp01 (scaleFactorX * transparentMeshScalar) * Mathf.PI / 2);
			mTransparentMeshSize.x *= scaleFactorX > 0.5f || isBigPuddle ? 1 : 0.65f;
			mTransparentMeshSize.y *= scaleFactorY > 0.5f || isBigPuddle ? 1 : 0.65f;

			mTransparentMeshSize.x *= mDefaultSize.x;
			mTransparentMeshSize.y *= mDefaultSize.y;

			mTransparentMeshSize.x = Mathf.Clamp (mTransparentMeshSize.x, 0.001f, maxAllowedSize);
			mTransparentMeshSize.y = Mathf.Clamp (mTransparentMeshSize.y, 0.001f, maxAllowedSize);
		}
    }




    /// <summary>
    /// Takes effect on the next LateUpdate rebuild, which rewrites every vertex color of both
    /// meshes.
    /// </summary>
    public void SetPuddleColor(Color color)
    {
        mPuddleColor = color;
        mDirty = true;
    }


    /// <summary>
    /// Marks the puddle as restored and refreshes both lookup UVs from the restored spriteIndex
    /// instead of a random one.
    /// </summary>
    public void OnLoad(List<Type> attributes)
    {
        mIsLoadedFromSavegame = true;

        mNormalLookup = LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
        mTransparentLookup = LookupTextureManager.GetInstance().GetUv("puddles", transparentPuddleSprites[spriteIndex].name);
    }




    /// <summary>
    /// In winter the index is drawn from 4 up to the last normal sprite, otherwise from 0 to 3,
    /// since the integer Random.Range excludes its upper bound. The same index selects the
    /// transparent sprite, and both lookup UVs are fetched by sprite name.
    /// </summary>
    void SetRandomSpriteIndex()
    {
        if (GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter)
        {
            spriteIndex = UnityEngine.Random.Range(4, normalPuddleSprites.Length);
        }
        else
        {
            spriteIndex = UnityEngine.Random.Range(0, 4);
        }

        mNormalLookup = LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
        mTransparentLookup = LookupTextureManager.GetInstance().GetUv("puddles", transparentPuddleSprites[spriteIndex].name);
    }


    /// <summary>
    /// Returns the component to a fresh-puddle state with zero size, all flags cleared, a new
    /// sprite and new visible seedlings, so the next non-zero SetSize grows it again.
    /// StopAllCoroutines runs before SyncSeedlingPosition starts, which leaves that coroutine as
    /// the only one running.
    /// </summary>
    public void Reset()
    {
        shadowSize = Vector3.zero;

        mIsGrowing = false;
        mIsBeingRemoved = false;
        mRemovingSeedlings = false;
        mIsLoadedFromSavegame = false;
        mTransparentMeshIsAnimated = false;
        mNormalMeshIsAnimated = false;

        isBigPuddle = false;

        mDirty = true;

        SetRandomSpriteIndex();

        // If the old carrier was not destroyed, the new seedlings join the ones already under it.
        SpawnSeedlings();


        SpriteRenderer[] seedlingRenderer = GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < seedlingRenderer.Length; i++)
        {
            seedlingRenderer[i].enabled = true;
        }


        StopAllCoroutines();

        StartCoroutine(SyncSeedlingPosition());


    }

	/// <summary>
	/// Waits one frame, then moves the carrier back to the parent's origin and gives every seedling
	/// a new spaced local offset, 0.1 below the ground height at that world point. Running out of
	/// the 50 retries keeps the last offset instead of stopping, so every seedling is placed.
	/// </summary>
	IEnumerator SyncSeedlingPosition()
    {
		yield return null;
		mSeedlingCarrier.transform.localPosition = Vector3.zero;
        List<Vector3> otherOffsets = new List<Vector3>();
        foreach (Transform t in mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform))
        {

            Vector3 offset = CalculateSeedlingPosition();

            int emergencyExit = 50;
            while (PositionToCloseToOtherSeedling(offset, otherOffsets))
            {
                //if we ever generated positions that are too close to each other, just fetch a new one
                offset = CalculateSeedlingPosition();
                emergencyExit--;
                if (emergencyExit <= 0)
                {
                    break;
                }
            }

            float offsetToAvoidYTie = 0.1f;
            offset.y = mWorldGen.GetGroundHeight(transform.position + offset) - offsetToAvoidYTie;
            otherOffsets.Add(offset);

            t.localPosition = offset;
        }
    }
}
