#!/bin/bash
# Stand-in: what the main program's installer leaves for P2Start (the installer can't be had).
# Lays a fresh installation into FOLDER:
#   FOLDER/Program   P2Start.exe and its files (from 006_P2Start's build), p2.exe stand-in, UZAL.xml
#   FOLDER/Slowniki  the dictionaries (product WRFSL) with slU_EWDIPP.xml, the service addresses
#   FOLDER/Dane      the program's data folder with uzal.init.xml
# and the products' install data in the registry of the user running it (layout in the README,
# "Starting the program"): HKCU\Software\Syvafen Poland SA\Produkty\A1 and ...\WRFSL, dropped
# first, so no update date is stored and an update check is due.
# Usage: instaluj.sh FOLDER PUBPKT_HOST:PORT [BUILD_FOLDER]
set -e
tu="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$tu/../.." && pwd)"
cel="$1"; pubpkt="$2"
zbudowany="${3:-$repo/006_P2Start/bin/Debug/net48}"
[ -n "$cel" ] && [ -n "$pubpkt" ] || { echo "użycie: $0 FOLDER PUBPKT_HOST:PORT [BUILD_FOLDER]" >&2; exit 2; }

rm -rf "$cel/Program" "$cel/Slowniki" "$cel/Dane"
mkdir -p "$cel/Program" "$cel/Slowniki" "$cel/Dane"
cel="$(cd "$cel" && pwd)"
cp -r "$zbudowany"/. "$cel/Program/"
rm -f "$cel/Program/p2.log"
adresy="KEDU;127.0.0.1;-1;PUBPKT;$pubpkt;-1;PUBWEB;127.0.0.1;-1"
# Under Mono OleDb is not implemented, so UstawieniaZBazyA1 stops before the registry and the
# default; the address configured in P2Start.exe.config (OpcjeAdresHttpEWD) is set first and kept.
sed -i '/name="OpcjeAdresHttpEWD"/{n;s|<value */>|<value>'"$adresy"'</value>|}' "$cel/Program/P2Start.exe.config"

# uzal.init.xml: the UZAL configuration shipped by SYVAFEN.UZAL; the installer also leaves a copy
# as the program's own configuration (UZAL.xml), which UpdateA1 uses until uzal.xml exists.
init="$(find "$repo/SYVAFEN.UZAL" -name uzal.init.xml -not -path '*/obj/*' -not -path '*/bin/*' | head -1)"
cp "$init" "$cel/Dane/uzal.init.xml"
cp "$init" "$cel/Program/UZAL.xml"

cat > "$cel/Slowniki/slU_EWDIPP.xml" <<XML
<?xml version="1.0" encoding="utf-8"?>
<slownik>
  <kolumny k1="USLUGA" k2="ADRES" k3="WAGA" />
  <w k1="KEDU" k2="127.0.0.1" k3="-1" />
  <w k1="PUBPKT" k2="$pubpkt" k3="-1" />
  <w k1="PUBWEB" k2="127.0.0.1" k3="-1" />
</slownik>
XML

narzedzie="$(mktemp -d)"
mcs -out:"$narzedzie/Rejestr.exe" "$tu/Rejestr.cs" >/dev/null
P2_PROGRAM="$cel/Program" P2_SLOWNIKI="$cel/Slowniki" P2_DANE="$cel/Dane" \
P2_ADRESY="$adresy" mono "$narzedzie/Rejestr.exe"
rm -rf "$narzedzie"
echo "Zainstalowano w $cel (PUBPKT: $pubpkt)"
