/*
 * Draws a side decoration of 40 points released one at a time at random intervals, falling at
 * Speed and recycled once they drop below ScreenLimit. Each point is drawn as a textured quad,
 * joined to the others by a line strip and, when it and its pair are both released, linked by a
 * line to the SideOffset column. Points are pulled sideways as the player passes close. Static
 * SetDanger and SetAmplitude fan out to every live instance in Polygons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rendering
{
	public class SidePolygon : MonoBehaviour
	{
		public float PointSize = 1;

		public float MinInterval = 1;
		public float MaxInterval = 2;
		public int ScreenLimit;

		public float Speed;

		public float SideOffset;

		private Mesh m_QuadMesh;

		private Point[] m_Points;

		/// <summary>
		/// Fixes the size of m_Points, m_SideLines and the line strip.
		/// </summary>
		private readonly int POINT_COUNT = 40;

		private Material m_PointMaterial;

		private Material m_LineMaterial;

		private Quaternion m_Rotation;

		private float m_Timer;

		private float m_NextInterval;

		private int m_SentIndex;

		private Color m_CurrentColor = Color.white;

		private LineRenderer m_LineRenderer;

		private int m_FallIndex;

		private LineRenderer[] m_SideLines;

		/// <summary>
		/// Each instance registers here in Start and removes itself in OnDestroy.
		/// </summary>
		public static List<SidePolygon> Polygons = new List<SidePolygon>();

		private float m_Amplitude = 1;

		private float m_Danger;

		public float Danger
		{
			get { return m_Danger; }
		}

		private bool m_IsGameOver;

		public bool IsGameOver
		{
			get { return m_IsGameOver; }
		}

		public float Amplitude
		{
			get { return m_Amplitude; }
		}

		private void Start()
		{
			m_QuadMesh = new Mesh();
			m_QuadMesh.SetVertices(new List<Vector3>
			{
				new Vector3(-0.5f, 0, -0.5f),
				new Vector3(0.5f, 0, -0.5f),
				new Vector3(0.5f, 0, 0.5f),
				new Vector3(-0.5f, 0, 0.5f)
			});
			// Two triangles cover the unit quad in the XZ plane; m_Rotation later turns it
			// upright.
			m_QuadMesh.SetTriangles(new[]
			{
				0, 2, 1, //1st triangle
				2, 0, 3 //2nd triangle
			}, 0);
			m_QuadMesh.SetUVs(0, new List<Vector2>
			{
				new Vector2(0f, 0f),
				new Vector2(1f, 0f),
				new Vector2(1f, 1f),
				new Vector2(0f, 1f)
			});

			m_Points = new Point[POINT_COUNT];

			m_SideLines = new LineRenderer[POINT_COUNT];

			Texture2D pointTexture = Resources.Load<Texture2D>("Textures/SidePoint");
			m_PointMaterial = new Material(Shader.Find("Unlit/TextureColor"));
			m_PointMaterial.mainTexture = pointTexture;

			m_LineRenderer = GetComponent<LineRenderer>();
			m_LineRenderer.positionCount = POINT_COUNT;
			// One material copy is shared by the strip and all side lines, so LateUpdate tints
			// them together without changing the shared asset.
			m_LineMaterial = new Material(m_LineRenderer.sharedMaterial);
			m_LineRenderer.material = m_LineMaterial;

			for (int i = 0; i < POINT_COUNT; i++)
			{
				m_Points[i] = new Point(this);

				var go = new GameObject("line");

				var renderer = go.AddComponent<LineRenderer>();
				renderer.positionCount = 2;
				renderer.material = m_LineMaterial;
				renderer.widthMultiplier = 0.025f;
				renderer.SetPositions(new[]
				{
					transform.position,
					transform.position
				});
				m_SideLines[i] = renderer;

				go.transform.SetParent(transform);
				go.transform.localPosition = Vector3.zero;
			}

			m_Rotation = Quaternion.Euler(new Vector3(-90, 0, 0));

			// Point 0 is released up front and the loop below steps in half-second jumps until
			// m_SentIndex wraps to 0, so each point has been released once before the first frame.
			m_Points[0].Sent = true;
			m_SentIndex = 1;
			m_NextInterval = Random.Range(MinInterval, MaxInterval);

			//inject points in screen already, instantly
			while (m_SentIndex != 0)
			{
				CustomUpdate(0.5f);
			}

			Polygons.Add(this);

			GameManager.Instance.onGameModeChanged += OnGameModeChanged;
		}

		private void LateUpdate()
		{
			CustomUpdate(Time.deltaTime);
			m_PointMaterial.color = m_CurrentColor;
			m_LineMaterial.color = m_CurrentColor;
		}

		private void CustomUpdate(float deltaTime)
		{
			for (int i = 0; i < POINT_COUNT; i++)
			{
				m_Points[i].Update(Speed * deltaTime, Time.time);

				Graphics.DrawMesh(m_QuadMesh, Matrix4x4.TRS(transform.position + m_Points[i].Position, m_Rotation, Vector3.one * PointSize), m_PointMaterial, 0);

				// Points pair 0 with 1, 2 with 3 and so on; a side line collapses to the origin
				// unless both of its pair are released.
				int pairOffset = (i % 2 == 0) ? 1 : -1;
				var pairIndex = i + pairOffset;
				pairIndex = (pairIndex >= POINT_COUNT) ? pairIndex - POINT_COUNT : pairIndex;
				if (!m_Points[i].Sent || !m_Points[pairIndex].Sent)
				{
					m_SideLines[i].SetPositions(new[] { transform.position, transform.position });
				}
				else
				{
					// The side line runs from the pair's mid height at the SideOffset column out
					// to this point.
					var pairPos = (m_Points[i].Position + this.transform.position + m_Points[pairIndex].Position + this.transform.position) / 2;
					m_SideLines[i].SetPositions(new[]
					{
						new Vector3(transform.position.x + SideOffset, pairPos.y, transform.position.z),
						m_Points[i].Position + transform.position
					});
				}
			}
			m_LineRenderer.SetPositions(GetPositions());

			m_Timer += deltaTime;
			// Only one point is released per call, so a large deltaTime still sends a single
			// point.
			if (m_Timer >= m_NextInterval)
			{
				m_Points[m_SentIndex].Send();
				m_SentIndex++;
				if (m_SentIndex == m_Points.Length)
				{
					m_SentIndex = 0;
				}
				m_NextInterval = Random.Range(MinInterval, MaxInterval);
				m_Timer = 0;
			}
		}

		private Vector3[] GetPositions()
		{
			var positions = new Vector3[POINT_COUNT];
			for (int i = 0; i < positions.Length; i++)
			{
				// The strip starts at m_FallIndex and wraps; with m_FallIndex 38 it joins points
				// 38, 39, 0, 1 and onward.
				var index = m_FallIndex + i;
				index = (index >= m_Points.Length) ? index - m_Points.Length : index;
				positions[i] = transform.position + m_Points[index].Position;
			}
			return positions;
		}

		public void SetFallIndex(Point point)
		{
			// The strip then starts just after the point that fell; a point at index 39 gives 40,
			// which wraps to 0.
			var index = System.Array.IndexOf(m_Points, point) + 1;
			index = (index >= m_Points.Length) ? index - m_Points.Length : index;
			m_FallIndex = index;
		}

		public void SetInternalDanger(float danger)
		{
			// Danger is kept between 0 and 1.
			danger = Mathf.Clamp(danger, 0.0f, 1.0f);
			m_Danger = danger;
		}

		public void SetInternalAmplitude(float amplitude)
		{
			// Amplitude is kept between 0.3 and 1.
			amplitude = Mathf.Clamp(amplitude, 0.3f, 1.0f);
			m_Amplitude = amplitude;
		}

		public static void SetDanger(float danger)
		{
			for (int i = 0; i < Polygons.Count; i++)
			{
				Polygons[i].SetInternalDanger(danger);
			}
		}

		public static void SetAmplitude(float amplitude)
		{
			for (int i = 0; i < Polygons.Count; i++)
			{
				Polygons[i].SetInternalAmplitude(amplitude);
			}
		}

		private void OnDestroy()
		{
			Polygons.Remove(this);
			if (GameManager.Instance != null)
				GameManager.Instance.onGameModeChanged -= OnGameModeChanged;
		}

		private void OnGameModeChanged(GameMode _GameMode)
		{
			m_IsGameOver = _GameMode == GameMode.HIGHSCORES;
		}
	}

	public class Point
	{
		private SidePolygon m_Parent;

		public Vector3 Position = Vector3.zero;

		public bool Sent;

		public float Amplitude;
		private float m_TimeOffset;

		public Point(SidePolygon parent)
		{
			m_Parent = parent;
			Position = Vector3.zero;
		}

		public void Send()
		{
			Sent = true;
			m_TimeOffset = Random.Range(0, 1.0f);
			Amplitude = Random.Range(0, 0);
			Position = new Vector3(Mathf.Cos(m_TimeOffset) * Amplitude, Position.y, Position.z);
		}

		public void Update(float speed, float time)
		{
			if (Sent)
			{
			    float offset = Mathf.Cos(m_TimeOffset) * Amplitude * m_Parent.SideOffset;
				if (!m_Parent.IsGameOver)
				{
				    // Doubling the horizontal gap means only a player within 0.5 units sideways
				    // bends the point.
				    float xDiff = Mathf.Abs(m_Parent.transform.position.x + offset - GameManager.Instance.player.position.x) * 2f;
					float yDiff = Mathf.Abs(m_Parent.transform.position.y + Position.y - GameManager.Instance.player.position.y);
					if (xDiff < 1.0f)
					{
					    // Pulls the offset toward SideOffset/3 more the closer the player is; with
					    // xDiff 0.4 and yDiff 0.2 the inner Lerp goes 60% of the way and the outer
					    // keeps 80% of that, while a yDiff of 1 or more leaves it unchanged
					    // because Lerp clamps its factor.
					    offset = Mathf.Lerp(offset, Mathf.Lerp(offset, m_Parent.SideOffset / 3f, (1 - xDiff)), (1 - yDiff));
					}
				}

			    Position = new Vector3(offset, Position.y - speed, Position.z);
			}
			// A point below -ScreenLimit returns to the origin unreleased until its turn comes
			// round again.
			if (Sent && Position.y < -m_Parent.ScreenLimit)
			{
				Position = Vector3.zero;
				Sent = false;

				m_Parent.SetFallIndex(this);
			}
		}
	}
}
