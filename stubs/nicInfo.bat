#!/bin/sh
# Stand-in for nicInfo.bat (cmd running `ipconfig /all`), which cannot run here: it prints this
# machine's adapters that have an IPv4 address, read from `ip` and /etc/resolv.conf, in the
# layout of `ipconfig /all` with CRLF line ends. The description is the interface name.
crlf() { printf '%s\r\n' "$*"; }
mask() {
    bits=$1 out=""
    for i in 1 2 3 4; do
        if [ "$bits" -ge 8 ]; then n=255; bits=$((bits - 8)); else n=$((256 - (1 << (8 - bits)))); bits=0; fi
        out="${out:+$out.}$n"
    done
    echo "$out"
}
crlf ""
crlf "Windows IP Configuration"
crlf ""
for dev in $(ip -o -4 addr show | awk '$2 != "lo" {print $2}' | uniq); do
    crlf "Ethernet adapter $dev:"
    crlf ""
    crlf "   Description . . . . . . . . . . . : $dev"
    crlf "   Physical Address. . . . . . . . . : $(tr 'a-f:' 'A-F-' < /sys/class/net/$dev/address)"
    for cidr in $(ip -o -4 addr show dev "$dev" | awk '{print $4}'); do
        crlf "   IPv4 Address. . . . . . . . . . . : ${cidr%/*}(Preferred) "
        crlf "   Subnet Mask . . . . . . . . . . . : $(mask "${cidr#*/}")"
    done
    crlf "   Default Gateway . . . . . . . . . : $(ip -4 route show default dev "$dev" | awk '{print $3; exit}')"
    label="   DNS Servers . . . . . . . . . . . :"
    for dns in $(awk '/^nameserver/ {print $2}' /etc/resolv.conf); do
        crlf "$label $dns"
        label="                                      "
    done
    crlf ""
done
