/*
 * Records holding computed bracket layout: node boxes and connector line endpoints.
 */
using RensaBex.Models;

namespace RensaBex.Services;

public record BracketSlot(double X, double Y, double W, double H, TNode Node, bool IsLeft);
public record BracketLine(double X1, double Y1, double X2, double Y2);
