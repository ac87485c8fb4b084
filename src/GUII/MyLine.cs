/*
 * Geometry helpers for a line given by two points: classifying its orientation, finding the foot
 * of a perpendicular from a point, measuring point-to-line and point-to-point distance, and taking
 * midpoints. getOrientation encodes the line's case as a double, and getCrossPoint branches on
 * that value.
 */
using System;
using System.Windows;

namespace XSpliteS.GUII{
    public class MyLine{ //由两个点表示的线

       private Point p1;
       private Point p2;

       public MyLine(Point _p1,Point _p2){
           this.p1 = _p1;
           this.p2 = _p2;

       }

       public Point getP1(){
           return this.p1;
       }

       public Point getP2(){
           return this.p2;
       }

       public double getSlope(){
           //得到斜率
           return ((p2.Y - p1.Y) / (p2.X - p1.X));
       }

       public double getOrientation(){
           //得到方向：x轴向右为正，y轴向下为正
           //平行纵坐标时返回正无穷

           if (p1.X == p2.X && p1.Y != p2.Y) {
               return Double.PositiveInfinity;
           }
           if (p1.Y == p2.Y && p1.X != p2.X) { //表示直线与X轴平行
               return 0;   //平行横坐标的斜率为0
           }
           if (p1.X == p2.X && p1.Y == p2.Y) { //表示为一个点
               return Double.NegativeInfinity;
           }
           return getSlope();   //其他情况返回斜率
       }

       //根据不同情况计算点到直线的垂足
       public static Point getCrossPoint(MyLine line ,Point pt){

           Point point = new Point(0,0);
           double Orientation = line.getOrientation();

           if(Orientation == Double.PositiveInfinity){   //表示直线平行于Y轴
               point.X = line.p1.X;
               point.Y = pt.Y;
           }else
               if(Orientation == 0){//直线平行于X轴
                   point.X = pt.X;
                   point.Y = line.p1.Y;
               }else
                  if(Orientation != Double.NegativeInfinity){//直线既不平行于X轴也不平行于Y轴
                    // Intersects the line through p1 with slope k and the perpendicular through pt
                    // with slope -1/k; for (0,0)-(2,2) and pt (2,0), k is 1, X is 2/2 = 1 and Y is
                    // -(1-2) = 1.
                    point.X = (Orientation * line.p1.X + pt.X / Orientation + pt.Y - line.p1.Y) /
                          ((1 / Orientation) + Orientation);

                    point.Y = (-1 / Orientation) * (point.X - pt.X) + pt.Y;
                  }
           // For a line given by two equal points, no branch runs and the result stays (0,0).
           return point;
       }

       //求某点到直线的距离（根据面积法）
       public static double distance(MyLine line,Point pt){
           double x1 = line.p1.X;
           double y1 = line.p1.Y;
           double x2 = line.p2.X;
           double y2 = line.p2.Y;
           double x = pt.X;
           double y = pt.Y;

           // The cross product's magnitude is twice the triangle's area, divided here by the base
           // length; for (0,0)-(4,0) and pt (1,3) it gives 12/4 = 3.
           return Math.Abs((x - x1) * (y2 - y1) - (x2 - x1) * (y - y1)) / Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
               
       }
       //计算两个点之间的距离
       public static double distance(Point pt1, Point pt2)
       {
           return Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
       }

       //计算两点的中点
       public static Point getMiddlePoint(Point pt1, Point pt2)
       {

           return  new Point(0, 0)
           {
               X = (pt1.X + pt2.X) / 2,
               Y = (pt1.Y + pt2.Y) / 2
           };

       }
    }
}
