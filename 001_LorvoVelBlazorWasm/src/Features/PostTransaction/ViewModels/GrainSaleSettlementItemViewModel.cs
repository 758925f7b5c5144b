/*
 * Holds one settlement line for a grain sale, usually seeded from a commitment. Setting Price,
 * Bushels, Discount or Premium recomputes GrossSale at once. For example, 1000.5 bushels at 3.125
 * gives 3126.5625, which rounds to 3126.56; with a discount of 10 and a premium of 5, GrossSale is
 * 3121.56.
 */
using LorvoVel.Shared.Dtos.CommitmentDtos;
using System;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public class GrainSaleSettlementItemViewModel
{
    private readonly CommitmentOutDto _dto;
    private decimal _price;
    private decimal _bushels;
    private decimal _discount;
    private decimal _premium;

    public GrainSaleSettlementItemViewModel() { }

    /// <summary>
    /// Needs a non-null dto. Assigning Price and Bushels through their setters computes GrossSale
    /// with a zero discount and premium.
    /// </summary>
    public GrainSaleSettlementItemViewModel(CommitmentOutDto dto)
    {
        _dto = dto;
        this.Elevator = dto.ElevatorName;
        this.Location = dto.LocationName;
        this.Price = dto.Price;
        this.Bushels = dto.Bushels;
        this.CommitmentId = dto.Id;
    }

    public string? Elevator { get; set; }
    public string? Location { get; set; }
    public decimal Discount
    {
        get => _discount;
        set
        {
            _discount = value;
            CalculateGrossSale();
        }
    }
    public decimal Price
    {
        get => _price;
        set
        {
            _price = value;
            CalculateGrossSale();
        }
    }
    public decimal Bushels
    {
        get => _bushels;
        set
        {
            _bushels = value;
            CalculateGrossSale();
        }
    }
    public decimal Premium
    {
        get => _premium;
        set
        {
            _premium = value;
            CalculateGrossSale();
        }
    }
    public int Id { get; set; }
    /// <summary>
    /// The setter is public, but the next change to any of the four inputs overwrites this value.
    /// </summary>
    public decimal GrossSale { get; set; }
    public string DiscountDescription { get; set; }
    public string PremiumDescription { get; set; }
    public string GrossSaleDescription { get; set; }
    public int CommitmentId { get; set; }
    /// <summary>
    /// False for a null or empty location.
    /// </summary>
    public bool HasLocation
    {
        get => !string.IsNullOrEmpty(Location);
    }
    

    /// <summary>
    /// Only the product is rounded, to 2 places with halves away from zero; the discount and
    /// premium are applied unrounded.
    /// </summary>
    private void CalculateGrossSale()
    {
        this.GrossSale = decimal.Round(Bushels * Price, 2, MidpointRounding.AwayFromZero) - Discount + Premium;
    }
}
