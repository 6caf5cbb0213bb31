using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoDex.Utilities
{
	public class Triangulate {
		private static Vector3[] shape;

		public static int[] Edge(Vector3[] _shape) {
			shape = _shape;
			
			List<int> indices = new List<int>(); // previous array cause the bug when there's more than 32 indexies, see : http://forum.unity3d.com/threads/67540/

			int n = shape.Length;
			if (n < 3)
				return indices.ToArray ();
			
			int[] V = new int[n];

			//we want a counter-clockwise polygon in V
			if (0.0f < Area()) {
				for(int v = 0; v < n; ++v)
					V[v] = v;
            }
			else {
				for(int v = 0; v < n; ++v)
					V[v] = (n - 1) - v;
            }
			
			int nv = n;
			int count = 2 * nv;
			int m = 0;
			
			for (int v = nv - 1; 2 < nv; ) {
				//if we loop, it is probably a non-simple polygon
				if (0 >= (count--)) {
					//** Triangulate: ERROR - probable bad polygon!
					return indices.ToArray();
				}
				//three consecutive vertices in current polygon, <u,v,w>
				int u = v;

				if (nv <= u)
					u = 0;     //previous
				
				v = u + 1;
				if (nv <= v)
					v = 0;     //new v
				
				int w = v + 1;
				if (nv <= w)
					w = 0;     //next
				
				if (Snip(u, v, w, nv, V))
				{
					int a, b, c, s, t;

					//true names of the vertices
					a = V[u]; 
					b = V[v]; 
					c = V[w];

					//output Triangle
					indices.Add(a);

					indices.Add(b);
					indices.Add(c);
					m++;
					
					
					//remove v from the remaining polygon
					for(s = v, t = v + 1; t < nv; s++, t++) { 
						V[s] = V[t]; 
					}
					nv--;
					//resest error detection counter
					count = 2 * nv;
				}
			}

			indices.Reverse();
			return indices.ToArray();
		}

		private static float Area ()
		{
			int n = shape.Length;
			float A = 0.0f;
			for(int p = n - 1, q = 0; q < n; p = q++)
			{
				Vector3 pval = shape[p];
				Vector3 qval = shape[q];
				A += pval.x * qval.y - qval.x * pval.y;
            }
			return (A * 0.5f);
		}
		
		private static bool OverlapsPoint (Vector3 _t1, Vector3 _t2, Vector3 _t3, Vector3 _p1)
		{
			float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy, cCROSSap, bCROSScp, aCROSSbp;
			
			ax = _t3.x - _t2.x; ay = _t3.y - _t2.y;
			bx = _t1.x - _t3.x; by = _t1.y - _t3.y;
			cx = _t2.x - _t1.x; cy = _t2.y - _t1.y;
			apx= _p1.x - _t1.x; apy= _p1.y - _t1.y;
			bpx= _p1.x - _t2.x; bpy= _p1.y - _t2.y;
			cpx= _p1.x - _t3.x; cpy= _p1.y - _t3.y;

			aCROSSbp = ax * bpy - ay * bpx;
			cCROSSap = cx * apy - cy * apx;
			bCROSScp = bx * cpy - by * cpx;

			return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
		}
		
		private static bool Snip (int u, int v, int w, int n, int[] V)
		{
			
			Vector3 A = shape[V[u]];
			Vector3 B = shape[V[v]];
			Vector3 C = shape[V[w]];
			
			if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
				return false;

			
			for (int p = 0; p < n; p++) {
				if ((p == u) || (p == v) || (p == w))
					continue;
				
				Vector3 P = shape[V[p]];

				if (OverlapsPoint (A, B, C, P)) {
					return false;
				}
			}
			return true;
		}
	}
}
