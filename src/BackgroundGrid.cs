/*
 * Draws a drifting wireframe grid out of child LineRenderers, which copy width, gradient and a
 * material from the LineRenderer on this object. Start lays out a VerticeWidth by VerticeHeight
 * lattice of base points, each with its own random jitter. Every frame, UpdatePosition moves all
 * base points vertically by Speed and moves any row that falls below -5 up by VerticeHeight with
 * fresh jitter. SetPositions then rebuilds every line from both arrays. m_Offset rotates the row
 * order that vertical lines read, so their points stay ordered after rows are moved.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class BackgroundGrid : MonoBehaviour
{
    private LineRenderer m_Template;
    private LineRenderer[] m_VerticalLines;
    private LineRenderer[] m_HorizontalLines;
    /// <summary>
    /// Unjittered grid points indexed [column, row]; only these move over time.
    /// </summary>
    private Vector3[,] m_Positions;
    /// <summary>
    /// Jitter is kept apart from the base points and added only when lines are built, so it never
    /// accumulates as points move.
    /// </summary>
    private Vector3[,] m_Random;

    private float m_Scroll;
    private Material m_LineMaterial;

    public int VerticeHeight = 10;
    public int VerticeWidth = 10;
    public float Speed = 1;
    
    void Start()
    {
        m_VerticalLines = new LineRenderer[VerticeWidth];
        m_HorizontalLines = new LineRenderer[VerticeHeight];
        m_Positions = new Vector3[VerticeWidth,VerticeHeight];
        m_Random = new Vector3[VerticeWidth, VerticeHeight];

        m_Template = GetComponent<LineRenderer>();
        // One copied material is shared by all child lines, so the template's shared material
        // asset is left unchanged.
        m_LineMaterial = new Material(m_Template.sharedMaterial);
        int _BackgroundLayer = LayerMask.NameToLayer("Background");

        for (int i = 0; i < VerticeWidth; i++)
        {
            GameObject _New = new GameObject();
            _New.layer = _BackgroundLayer;

            LineRenderer _LineRenderer = _New.AddComponent<LineRenderer>();
            _New.transform.SetParent(transform);
            m_VerticalLines[i] = _LineRenderer;
            _New.transform.localPosition = Vector3.zero;
            _LineRenderer.widthMultiplier = m_Template.widthMultiplier;
            _LineRenderer.positionCount = VerticeHeight;
            _LineRenderer.material = m_LineMaterial;
            _LineRenderer.colorGradient = m_Template.colorGradient;
        }

        for (int i = 0; i < VerticeHeight; i++)
        {
            GameObject _New = new GameObject();
            _New.layer = _BackgroundLayer;

            LineRenderer _LineRenderer = _New.AddComponent<LineRenderer>();
            _New.transform.SetParent(transform);
            m_HorizontalLines[i] = _LineRenderer;
            _New.transform.localPosition = Vector3.zero;
            _LineRenderer.widthMultiplier = m_Template.widthMultiplier;
            _LineRenderer.material = m_LineMaterial;
            _LineRenderer.positionCount = VerticeWidth;
            _LineRenderer.colorGradient = m_Template.colorGradient;
        }

        //Set Positions
        for (int i = 0; i < VerticeWidth; i++) 
        {
            for(int j = 0; j < VerticeHeight; j++)
            {
                // Spacing follows the local scale; with scale (2, 1), point [3, 4] starts at (6,
                // 4, 0).
                m_Positions[i, j] = new Vector3(i * transform.localScale.x, j * transform.localScale.y, 0);
                m_Random[i, j] = new Vector3(
                    UnityEngine.Random.Range(-1f, 1f), 
                    UnityEngine.Random.Range(-1f, 1f),
                    UnityEngine.Random.Range(-3f,3f)
                    );
            }
        }
        SetPositions();
    }

    /// <summary>
    /// Row that each vertical line starts reading from, kept in 0 to VerticeHeight - 1.
    /// </summary>
    private int m_Offset;

    private void SetPositions()
    {
        //Vertical Lines
        for (int i = 0; i < VerticeWidth; i++)
        {
            LineRenderer _LineRenderer = m_VerticalLines[i];
            Vector3[] _Positions = new Vector3[VerticeHeight];
            for(int y = 0; y < VerticeHeight; y++)
            {
                // Rotated row lookup: with VerticeHeight 10 and m_Offset 3, point 7 gives index
                // 10, which wraps to row 0, the row most recently moved above the others.
                int _Index = y + m_Offset;
                _Index = _Index >= VerticeHeight ? _Index - VerticeHeight : _Index;
                _Positions[y] = m_Positions[i, _Index] + transform.position;
                _Positions[y] += m_Random[i, _Index];
            }
            _LineRenderer.SetPositions(_Positions);
        }

        //Horizontal Lines
        for (int i = 0; i < VerticeHeight; i++)
        {
            LineRenderer _LineRenderer = m_HorizontalLines[i];
            Vector3[] _Positions = new Vector3[VerticeWidth];
            for (int x = 0; x < VerticeWidth; x++)
            {
                // Each horizontal line is a single row, so it needs no offset and simply follows
                // that row's positions.
                _Positions[x] = m_Positions[x, i] + transform.position;
                _Positions[x] += m_Random[x, i];
            }
            _LineRenderer.SetPositions(_Positions);
        }
    }

    private void UpdatePosition()
    {
        //Set Positions
        for (int i = 0; i < VerticeWidth; i++)
        {
            for (int y = 0; y < VerticeHeight; y++)
            {
                m_Positions[i, y] += new Vector3(0f, Speed * Time.deltaTime);

                // The first column to cross the threshold moves the whole row, so later columns in
                // the same pass are already above it and m_Offset advances once per moved row.
                if (m_Positions[i, y].y < -5f)
                {
                    for (int z = 0; z < m_Positions.GetLength(0); z++)
                    {
                        m_Positions[z, y] += new Vector3(0f, VerticeHeight);
                        m_Random[z, y] = new Vector3(
                                        UnityEngine.Random.Range(-1f, 1f),
                                        UnityEngine.Random.Range(-1f, 1f),
                                        UnityEngine.Random.Range(-3f, 3f)
                                        );
                    }

                    // Advancing by one per moved row keeps vertical lines starting at the current
                    // lowest row.
                    m_Offset++;
                    if (m_Offset >= VerticeHeight)
                    {
                        m_Offset = 0;
                    }
                }
            }
        }
    }

    void Update()
    {
        // Points are moved first and the lines rebuilt afterwards, so each frame draws that
        // frame's positions.
        UpdatePosition();
        SetPositions();
    }
}
