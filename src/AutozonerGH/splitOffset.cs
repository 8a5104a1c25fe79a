using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace AutozonerGH
{
  internal class splitOffset
  {
    
    /// <summary>
    /// Sorts each offset polyline into outOffset or inOffset by counting how many input-outline
    /// steps its first point satisfies; an even count goes to outOffset.
    /// </summary>
    public static void splitOffsetCurves( List<Polyline> offsetProduction, List<Polyline> InputPolylines, ref List<Polyline> outOffset, ref List<Polyline> inOffset)
    {
      //starting
      //base offset polylines
      foreach (var baseOffset in offsetProduction)
      {
        //starting point of base offset (vector): where base offset is
        Vector3d po1 = new Vector3d(baseOffset.First);
        //assume the point is inside the input polyline until determined otherwise
        int parity = 0;
        // The first test pairs the last input polyline with the first, closing the loop before the
        // pairwise pass.
        int k = 0;

        //defines the line (vector): which line if looking for the insideness of 
        //at the first iteration it is the polyline that was touched by the input point
        Polyline plFirst = InputPolylines[InputPolylines.Count - 1];
        Polyline plSecond = InputPolylines[k];

        //util vectors
        Vector3d ptOne = new Vector3d(plSecond.First);
        Vector3d ptTwo = new Vector3d(plFirst.First);

        Vector3d p2Vec = po1 - ptOne;
        Vector3d p0Vec = ptTwo - ptOne;
        Vector3d p3Vec = new Vector3d(-1, 1, 0);
        // The tests use only the first point of each input polyline, and InputPolylines must be
        // non-empty.
        double cross = Vector3d.CrossProduct(p0Vec, p2Vec).Z;

        double angle90one = Vector3d.Multiply(p2Vec, p3Vec);
        double angle90two = Vector3d.Multiply(p0Vec, p3Vec);

        double alongRay = cross / angle90two;
        double alongEdge = angle90one / angle90two;

        // Both ratios divide by the dot product with (-1,1,0), which is zero when the two points
        // lie on a line of slope one, giving non-finite ratios that fail the range test.
        if (alongRay>=0 && alongEdge >= 0 && alongEdge <= 1)
        {
          //parity is to know the base point is inside or not. if 1 intersection inside, if 2 intersection outside, then point is outside
          parity++;
        }




        //iteration 1 completed, starting for loop
        k = 1;
        while (k < InputPolylines.Count)
        {
          //common formula,line 2 is reassigned, the points were recursively calculated

          Polyline plA = InputPolylines[k];
          Polyline plB = InputPolylines[k - 1];

          Vector3d ptOne2 = new Vector3d(plA.First);
          Vector3d ptTwo2 = new Vector3d(plB.First);
          Vector3d p2Vec2 = po1 - ptOne2;
          Vector3d p0Vec2 = ptTwo2 - ptOne2;
          Vector3d p3Vec2 = new Vector3d(-1, 1, 0);
          double cross2 = Vector3d.CrossProduct(p0Vec2, p2Vec2).Z;
          double angle90one2 = Vector3d.Multiply(p2Vec2, p3Vec2);
          double angle90two2 = Vector3d.Multiply(p0Vec2, p3Vec2);

          double alongRay2 = cross2 / angle90two2;
          double alongEdge2 = angle90one2 / angle90two2;

          //inside/outside code
          if (alongRay2 >= 0 && alongEdge2 >= 0 && alongEdge2 <= 1)
          {
            parity++;
          }

          k++;
        }



        //checking the parity
        if (parity % 2 == 0)
        {
          outOffset.Add(baseOffset);
        }
        else
        {
          inOffset.Add(baseOffset);
        }

      }

    }



  }
}
